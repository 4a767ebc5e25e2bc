/*
 * Shows the end-of-round score screen and then the ten-row highscore table, and returns to the
 * "Menu" scene. Start takes the TotalScore handed over through Persistent. A won round runs the
 * DoScoreUpdate coroutine, which counts a private running copy up toward the real totals one
 * category at a time and then fades in the total, while OnGUI redraws every frame from those
 * counters. The score screen's Next button builds a HighscoreTable that may insert the total into
 * PlayerPrefs. Otherwise the highscore view opens at once and adds nothing. HighscoreTable keeps
 * its rows under the PlayerPrefs keys Name0..Name9 and Score0..Score9, and its insert keeps the
 * rows in descending score order.
 */
using UnityEngine;
using System.Collections;
using System.Text;
using System;
using System.Collections.Generic;

[Serializable]
public class FLScore:MonoBehaviour
{
	public GUISkin guiSkin;
	
	public GameObject persistentPrefab;//To be instantiated as Persistent GameObject//
	
	public Vector2 scoreSize = new Vector2(1024, 724);
	public int mainMenuSpacer = 10;
	
	public Texture overlayTexture;
	public Texture bucketTexture;	
	
	public Color overlayColor = new Color(0.5f, 0.5f, 0.5f, 0.5f);
	public Color bucketColor = new Color(0.5f, 0.5f, 0.5f, 0.5f);
	
	
	private static int MS_SCORE = 0;
	private static int MS_HIGHSCORE = 1;
	
	/// <summary>
	/// Picks which window OnGUI draws. Only Start and the score screen's Next button change it.
	/// </summary>
	private int menuState = MS_SCORE;
	
	/// <summary>
	/// Stays null until the highscore view is entered, which is why the Return-key check in OnGUI
	/// tests it.
	/// </summary>
	private HighscoreTable highscoreTable;

	
	public TotalScore totalScore;
	
	/// <summary>
	/// Starts at zero and is raised by DoScoreUpdate. DoScoreMenu draws the bonuses from this copy,
	/// so they appear to roll up toward totalScore.
	/// </summary>
	private TotalScore runningScore = new TotalScore();
	
	/// <summary>
	/// Seconds per single increment for time (x), civilians (y), killchain (z) and chickens (w).
	/// For example, 0.03 gives about 33 steps per second.
	/// </summary>
	public Vector4 runningScorePeriods = new Vector4(0.03f, 0.03f, 0.03f, 0.03f);
	
	private float runningScoreTimer = 0;
	
	
	/// <summary>
	/// Layout units are scaled so that 1024 units fill the screen height. At 768 pixels the scale
	/// is 0.75.
	/// </summary>
	private float virtualHeight = 1024;
	
	
	private static Rect roundResultsUV = Utils.UVRect1024(514, 676, 424, 55);
	
	
	
	/// <summary>
	/// The x component is the heading's top y position and the y component multiplies the heading's
	/// pixel size, which is taken from its UV rect at 1024 texels.
	/// </summary>
	public Vector2 roundresultPlacer = new Vector2(-44, 1.25f);
	public int firstLineOffsetY = 30;
	public int spacer1 = 18;
	/// <summary>
	/// Four x edges that make three columns: label (x to y), multiplier (y to z) and points (z to
	/// w).
	/// </summary>
	public Vector4 tableSpacing = new Vector4(45, 570, 850, 988);
	
	public Rect scoreNextButtonRect = new Rect(810, 600, 170, 32);
	
	public Rect highscoreNextButtonRect = new Rect(810, 600, 170, 32);
	
	GUIStyle labelStyle;
	
	/// <summary>
	/// Points awarded per unit of each bonus counter.
	/// </summary>
	public int timeBonus = 50, civilianBonus = 50, killchainBonus = 50, chickenBonus = 50;
	
	public int totalScoreTextOffsetY = 10;
	
	public Vector2 totalScorePlacer = new Vector2(481f, 397);
	
	public float totalScoreScale = 2;
	
	/// <summary>
	/// Offset and size of the bucket icon, measured from the right end of the total-score text.
	/// </summary>
	public Rect bucketTextureScreenRect = new Rect(-56, 0, 160, 160);

	/// <summary>
	/// Stays 0 until counting finishes, then grows. Above 0 the total is shown, above 1 the Next
	/// button appears, and above 12 the coroutine ends. It also picks the bucket animation frame.
	/// </summary>
	float totalScoreAlpha = 0;
	public float totalScoreAlphaSpeed = 0.5f;

	public Vector2 highscorePlacer = new Vector2(-44, 1.25f);
	/// <summary>
	/// Name column runs from x to y, score column from y to z.
	/// </summary>
	public Vector3 highscoreTableSpacing = new Vector3(45, 570, 988);
	public float spacer2 = 10;
	
	public int highscoreMaxNameLength = 16;
	
	public Color scoreNormalColor = Color.white;
	public static Rect highscoreUV = Utils.UVRect1024(582, 750, 360, 70);
	public Color scoreHighlightedColor = Color.red;
	
	public void Awake()
	{
		// Required references are checked before Persistent.Bootstrap, so a missing one stops the
		// component before anything is set up.
		if(!guiSkin)throw new Exception("Please assign guiSkin");
		if(!overlayTexture)throw new Exception("Please assign overlayTexture");
		if(!bucketTexture)throw new Exception("bucketTexture missing!");
		if(!persistentPrefab)throw new Exception("Please assign persistentPrefab");
		Persistent.Bootstrap(persistentPrefab);
		Sounds.SetPlayerAudio(Camera.main.audio);
		Sounds.InitSounds(Sounds.SOUNDS_MENU);
	}
	
	public void Start(){
		if(Persistent.totalScore!=null){
			totalScore=Persistent.totalScore;
			// The hand-over is used once. Loading this scene again without a new round finds null
			// and goes straight to the highscores.
			Persistent.totalScore=null;
		}else{
			totalScore=new TotalScore();
			totalScore.hasWon=false;
		}
		//if no mission ended, we don't need to do show score, so just go to highscore//
		if(totalScore.hasWon){
			menuState=MS_SCORE;
			StartCoroutine(DoScoreUpdate());
		}else{
			menuState=MS_HIGHSCORE;
			// mayAdd is false, so nothing is inserted. The round score is still stored so the
			// table can show "Your score".
			highscoreTable=new HighscoreTable(false, totalScore.roundScore);
		}
		Persistent.SetLockCursor(false);
		Persistent.GetInstance().settings.Validate();
	}

	private static void SetMatrix(Vector2 offset, float scale){
		GUI.matrix = Matrix4x4.TRS(new Vector3(offset.x, offset.y, 0f), Quaternion.identity, new Vector3(scale,scale,1));
	}

	public void OnGUI()
	{		
		// Return ends name editing. This runs before the windows are drawn, so the same frame
		// already shows the name highlighted.
		if(Event.current.type == EventType.KeyUp && 
           Event.current.keyCode == KeyCode.Return &&
		   highscoreTable != null){
			highscoreTable.highscoreEditFinished=true;
		}

		GUI.skin=guiSkin;
		
		// Drawn only on Repaint, so the cursor is drawn once per frame rather than once per layout
		// or input event.
		if(Event.current.type==EventType.Repaint)Persistent.GetInstance().RenderMouseCursor();
		
		// Cached on the first OnGUI call. Both DrawText overloads use it, so they work only from
		// that point on.
		if(labelStyle==null)labelStyle=guiSkin.GetStyle("Label");
			
		////DRAW THE BACKGROUND BLACK OVERLAY
		float scale = Screen.height/virtualHeight;
		
		Graphics.DrawTexture(new Rect(0,0,Screen.width, Screen.height), overlayTexture, new Rect(0,0.375f,1,0.625f), 0,0,0,0, overlayColor);
		
		// Centers the scaled panel. With a 1024x768 screen, scale 0.75 shrinks 1024x724 to
		// 768x543, giving offsets of 128 and about 112.
		SetMatrix(new Vector2(0.5f*(Screen.width-scale*scoreSize.x), 0.5f*(Screen.height-scale*scoreSize.y)), scale);
		
		if(menuState==MS_SCORE){
			// Each view uses its own window id. The id passed to the callback is ignored.
			GUI.Window(42, new Rect(0,0, scoreSize.x, scoreSize.y), id=>DoScoreMenu(), string.Empty, GUI.skin.GetStyle("window"));
		}else{
			GUI.Window(43, new Rect(0,0, scoreSize.x, scoreSize.y), id=>DoHighScoreMenu(), string.Empty, GUI.skin.GetStyle("window"));
		}
		
		// Reset so the vignette is drawn in plain screen pixels.
		GUI.matrix = Matrix4x4.identity;
        Persistent.GetInstance().DrawVignette();
	}
	
	public void DrawText(int x, int y, string text, TextAnchor textAnchor){
		Vector2 textSize=labelStyle.CalcSize(new GUIContent(text));
		DrawText(new Rect(x, y, textSize.x+1, textSize.y), text, textAnchor);
	}
	
	public void DrawText(Rect rect, string text, TextAnchor textAnchor){
		// Alignment is set on the shared cached style and stays set for later calls, so every
		// caller passes its own anchor.
		labelStyle.alignment=textAnchor;
		GUI.Label(rect, text, labelStyle);
	}
	
	/// <summary>
	/// Starts the counter sound only when the player is silent, so calling this every frame does
	/// not restart it.
	/// </summary>
	private static void PlayRoll(){if(!Sounds.PlayerIsPlaying())Sounds.PlayerPlay("ScoreCounter", Sounds.VOLUME_SCORECOUNTER);}
	

	public void DoScoreMenu(){
		// This local style shadows the cached field, and its lineHeight sets every row's height.
		GUIStyle labelStyle=GUI.skin.GetStyle("Label");
		float lineHeight=labelStyle.lineHeight;
		
		//round results//
		Rect roundResultsScreenRect=new Rect(scoreSize.x/2, roundresultPlacer.x, roundresultPlacer.y*roundResultsUV.width*1024, roundresultPlacer.y*roundResultsUV.height*1024);
		// Moves the heading left by half its width so it is centered on the panel.
		roundResultsScreenRect.x-=0.5f*roundResultsScreenRect.width;
		Graphics.DrawTexture(roundResultsScreenRect, overlayTexture, roundResultsUV, 0,0,0,0, overlayColor);
		
		float topY=roundResultsScreenRect.y+roundResultsScreenRect.height+firstLineOffsetY;
		
		Rect rect1 = new Rect(tableSpacing.x, 0, tableSpacing.y-tableSpacing.x, lineHeight);
		Rect rect2 = new Rect(tableSpacing.y, 0, tableSpacing.z-tableSpacing.y, lineHeight);
		Rect rect3 = new Rect(tableSpacing.z, 0, tableSpacing.w-tableSpacing.z, lineHeight);
		
		// The round-score row has no multiplier column, so rect2 is left out.
		rect1.y=rect3.y=topY;
		
		DrawText(rect1, "ROUND SCORE", TextAnchor.UpperLeft);
		DrawText(rect3, ""+totalScore.roundScore, TextAnchor.UpperRight);
		// An extra spacer separates the round score from the bonus rows.
		topY+=lineHeight+2*spacer1;
		
		rect1.y=rect2.y=rect3.y=topY;
		
		DrawText(rect1, "TIME BONUS", TextAnchor.UpperLeft);
		DrawText(rect2, ""+runningScore.timeLeft+" x "+timeBonus, TextAnchor.UpperRight);
		
		// For example, 12 seconds left times 50 gives 600 points.
		int timeBonusScore=runningScore.timeLeft*timeBonus;
		DrawText(rect3, ""+timeBonusScore, TextAnchor.UpperRight);

		topY+=lineHeight+spacer1;
		
		rect1.y=rect2.y=rect3.y=topY;
		
		DrawText(rect1, "CIVILIAN BONUS", TextAnchor.UpperLeft);
		DrawText(rect2, ""+runningScore.civiliansLeft+" x "+civilianBonus, TextAnchor.UpperRight);
		
		int civilianBonusScore=runningScore.civiliansLeft*civilianBonus;
		DrawText(rect3, ""+civilianBonusScore, TextAnchor.UpperRight);

		topY+=lineHeight+spacer1;
		
		rect1.y=rect2.y=rect3.y=topY;
		
		DrawText(rect1, "KILLCHAIN BONUS", TextAnchor.UpperLeft);
		DrawText(rect2, ""+runningScore.maxKillchain+" x "+killchainBonus, TextAnchor.UpperRight);
		
		int killchainBonusScore=runningScore.maxKillchain*killchainBonus;
		DrawText(rect3, ""+killchainBonusScore, TextAnchor.UpperRight);

		topY+=lineHeight+spacer1;
		
		rect1.y=rect2.y=rect3.y=topY;
		
		DrawText(rect1, "CHICKEN BONUS", TextAnchor.UpperLeft);
		DrawText(rect2, ""+runningScore.chickens+" x "+chickenBonus, TextAnchor.UpperRight);
		
		int chickenBonusScore=runningScore.chickens*chickenBonus;
		DrawText(rect3, ""+chickenBonusScore, TextAnchor.UpperRight);
		
		// Leaves a gap below the last bonus row before the total.
		topY+=lineHeight+spacer1+spacer1;

		topY+=spacer1+totalScoreTextOffsetY;
		
		if(totalScoreAlpha>0){
			float origAlpha=GUI.color.a;
			GUI.color=new Color(GUI.color.r,GUI.color.g,GUI.color.b,totalScoreAlpha);
			
			DrawText(new Rect(0, topY, scoreSize.x, lineHeight), "TOTAL SCORE", TextAnchor.UpperCenter);
			
			GUI.color=new Color(GUI.color.r,GUI.color.g,GUI.color.b,origAlpha);
		}
		
		topY+=lineHeight;
		
		// Built from the running counters, so it is partial while counting. Next only appears once
		// alpha passes 1, which happens after every counter has matched, so the saved score is the
		// full total.
		int score=totalScore.roundScore+timeBonusScore+civilianBonusScore+killchainBonusScore+chickenBonusScore;
		
		// Because of the short-circuit, the button is not even created until the fade passes 1.
		if(totalScoreAlpha>1 && GUI.Button(scoreNextButtonRect, CreateContent("Next"))){
			PlaySelectSound();
			menuState=MS_HIGHSCORE;
			highscoreTable=new HighscoreTable(true, score);
		}
		
		if(totalScoreAlpha>0){
		// Switches to a matrix enlarged by totalScoreScale and centered like the panel.
		// totalScorePlacer is measured in this enlarged space.
		float scale1=totalScoreScale*Screen.height/virtualHeight;
		SetMatrix(new Vector2(0.5f*(Screen.width-scale1*scoreSize.x), 0.5f*(Screen.height-scale1*scoreSize.y)), scale1);
		
		float origAlpha=GUI.color.a;
		GUI.color=new Color(GUI.color.r,GUI.color.g,GUI.color.b,totalScoreAlpha);
		
		string scoretext=""+score;
		

		Vector2 scoretextSize=labelStyle.CalcSize(new GUIContent(scoretext));
		
		DrawText(new Rect(totalScorePlacer.x, totalScorePlacer.y, scoretextSize.x, scoretextSize.y), scoretext, TextAnchor.UpperLeft);
		
		
		// Frame index rises with the fade and is clamped to 0 to 15. An alpha of 0.5 gives frame
		// 8, and any alpha of 1 or more stays on frame 15.
		int buckettex=(int)(totalScoreAlpha*16);
		buckettex=Mathf.Clamp(buckettex, 0, 15);
		Rect rect=GetAnimBucketRect(buckettex);
		Rect screenrect=bucketTextureScreenRect;
		
		screenrect.x+=totalScorePlacer.x+scoretextSize.x;
		screenrect.y+=totalScorePlacer.y-0.5f*screenrect.height;
			
		Graphics.DrawTexture(screenrect, bucketTexture, rect, 0,0,0,0, bucketColor);
		
		GUI.color=new Color(GUI.color.r,GUI.color.g,GUI.color.b,origAlpha);
		}
		UpdateMouseOver();
		
	}

	
	public Rect GetAnimBucketRect(int index){
		// Frames sit on a 4x4 sheet. Column is index%4, and rows count down from the top because
		// UV y starts at the bottom. Frame 5 maps to (0.25, 0.5).
		return new Rect((index%4)*0.25f, 0.75f-(index/4)*0.25f, 0.25f, 0.25f);
	}
	
	public void DoHighScoreMenu(){
		
		
		//highscore label //
		Rect highscoreScreenRect=new Rect(scoreSize.x/2, highscorePlacer.x, highscorePlacer.y*highscoreUV.width*1024, highscorePlacer.y*highscoreUV.height*1024);
		highscoreScreenRect.x-=0.5f*highscoreScreenRect.width;
		Graphics.DrawTexture(highscoreScreenRect, overlayTexture, highscoreUV, 0,0,0,0, overlayColor);

		// Rows start one spacer below the heading, and each row is lineHeight plus spacer2 tall.
		float lineY=highscoreScreenRect.y+highscoreScreenRect.height+spacer2;
		
		Rect rect1=new Rect(highscoreTableSpacing.x, lineY, highscoreTableSpacing.y-highscoreTableSpacing.x, labelStyle.lineHeight+spacer2);
		Rect rect2=new Rect(highscoreTableSpacing.y, lineY, highscoreTableSpacing.z-highscoreTableSpacing.y, labelStyle.lineHeight+spacer2);

		GUI.color=scoreNormalColor;
		int i=0;
		foreach(ScoreLine scoreLine in highscoreTable.scores){
			
			// highscoreIndex marks the row that AddScore just inserted. It stays editable until
			// Return sets highscoreEditFinished.
			if(highscoreTable.highscoreIndex==i){
				if(!highscoreTable.highscoreEditFinished){
					GUI.SetNextControlName("textField");
					// Input is limited to highscoreMaxNameLength characters. Focus is forced every
					// frame so typing always goes into this field.
					string newText=GUI.TextField(rect1, scoreLine.user, highscoreMaxNameLength);
					GUI.FocusControl("textField");
					if(newText!=scoreLine.user){
						scoreLine.user=newText;
						// Each change is written straight to the same Name key index that AddScore
						// used, so the edit is saved without a separate step.
						PlayerPrefs.SetString("Name"+i, newText);	
					}
					DrawText(rect2, ""+scoreLine.score, TextAnchor.UpperRight);
				}else{
					GUI.color=scoreHighlightedColor;
					DrawText(rect1, scoreLine.user, TextAnchor.UpperLeft);
					DrawText(rect2, ""+scoreLine.score, TextAnchor.UpperRight);
					GUI.color=scoreNormalColor;
				}
			}else{
				DrawText(rect1, scoreLine.user, TextAnchor.UpperLeft);
				DrawText(rect2, ""+scoreLine.score, TextAnchor.UpperRight);
			}
			lineY+=rect1.height;
			rect1.y=rect2.y=lineY;
			i++;
		}
		
		// An index of -1 means no row was inserted, so the player's score is shown below the table
		// instead of the name prompt.
		if(highscoreTable.highscoreIndex!=-1){
			if(!highscoreTable.highscoreEditFinished){
				lineY+=spacer2;
				DrawText(new Rect(highscoreTableSpacing.x, lineY, highscoreTableSpacing.z-highscoreTableSpacing.x, labelStyle.lineHeight), "Please enter your name...", TextAnchor.UpperCenter);
			}
		}else{
			lineY+=spacer2;
			DrawText(new Rect(highscoreTableSpacing.x, lineY, highscoreTableSpacing.z-highscoreTableSpacing.x, labelStyle.lineHeight), "Your score: "+highscoreTable.userScore, TextAnchor.UpperCenter);			
		}
		
		
		
		
		if(GUI.Button(highscoreNextButtonRect, CreateContent("Next"))){
			// Set before the scene load so the menu scene opens on its main menu.
			Persistent.ingameMenu=Persistent.MENUSTART_MAINMENU;
			PlaySelectSound();
            Application.LoadLevel("Menu");
		}		
		
		UpdateMouseOver();
	}
	
	private static void PlaySelectSound(){
		Sounds.PlayerPlay("Select", Sounds.VOLUME_MENU_SELECT);		
	}
	
	//utilities below//
	private static GUIContent CreateContent(string text){
		// The tooltip is the button text, which lets UpdateMouseOver tell when the pointer is over
		// a button.
		return new GUIContent(text, text);
	}

	string lastToolTip="";//mouseOver//
	private void UpdateMouseOver(){
		// Checked only on Repaint. The sound plays once when the tooltip changes to a non-empty
		// value, which is when the pointer enters a button.
		if(Event.current.type==EventType.Repaint && GUI.tooltip!=lastToolTip){
			if(GUI.tooltip!=string.Empty)Sounds.PlayerPlay("MouseOver", Sounds.VOLUME_MENU_MOUSEOVER);
			lastToolTip=GUI.tooltip;
		}
	}
	
	
	/// <summary>
	/// Each frame adds deltaTime to one shared timer and works on the first category still below
	/// its target. The inner loop spends whole periods, so a long frame can add several steps. When
	/// a category reaches its target, its sound plays and the coroutine waits for the clip.
	/// Leftover timer time carries into the next category.
	/// </summary>
	public IEnumerator DoScoreUpdate(){	
		//update till match in amounts of points//
		while(true){
			runningScoreTimer+=Time.deltaTime;
			if(runningScore.timeLeft<totalScore.timeLeft){
				while(runningScoreTimer>runningScorePeriods.x){
					runningScore.timeLeft++;
					runningScoreTimer-=runningScorePeriods.x;
					// Sounds the category's finished cue only on the step that reaches the target.
					if(runningScore.timeLeft<totalScore.timeLeft)continue;//don't show done sound unless ready//
					Sounds.PlayerPlay("Score_Time", Sounds.VOLUME_SCORETIME);
					yield return new WaitForSeconds(Sounds.GetClipLength("Score_Time"));
					break;
				}
				FLScore.PlayRoll();
			}else if(runningScore.civiliansLeft<totalScore.civiliansLeft){
				while(runningScoreTimer>runningScorePeriods.y){
					runningScore.civiliansLeft++;
					runningScoreTimer-=runningScorePeriods.y;
					if(runningScore.civiliansLeft<totalScore.civiliansLeft)continue;
					Sounds.PlayerPlay("Score_Civilians", Sounds.VOLUME_SCORECIVILIANS);
					yield return new WaitForSeconds(Sounds.GetClipLength("Score_Civilians"));
					break;
				}
				FLScore.PlayRoll();
			}else if(runningScore.maxKillchain<totalScore.maxKillchain){
				while(runningScoreTimer>runningScorePeriods.z){
					runningScore.maxKillchain++;
					runningScoreTimer-=runningScorePeriods.z;
					if(runningScore.maxKillchain<totalScore.maxKillchain)continue;
					Sounds.PlayerPlay("Score_Killchain", Sounds.VOLUME_SCOREKILLCHAIN);
					yield return new WaitForSeconds(Sounds.GetClipLength("Score_Killchain"));
					break;
				}
				FLScore.PlayRoll();
			}else if(runningScore.chickens<totalScore.chickens){
				// Set after the chicken finish cue so the roll sound is not started again after
				// that cue.
				bool first=false;
				while(runningScoreTimer>runningScorePeriods.w){
					runningScore.chickens++;
					runningScoreTimer-=runningScorePeriods.w;
					if(runningScore.chickens<totalScore.chickens)continue;
					Sounds.PlayerPlay("Score_Chicken", Sounds.VOLUME_SCORECHICKEN);
					yield return new WaitForSeconds(Sounds.GetClipLength("Score_Chicken"));
					first=true;
					break;
				}
				if(!first)FLScore.PlayRoll();
			}else{
				Sounds.PlayerPlay("Score_Final", Sounds.VOLUME_SCOREFINAL);

				while(true){
					totalScoreAlpha+=totalScoreAlphaSpeed*Time.deltaTime;
					// At the default speed of 0.5, Next appears after about 2 seconds and the
					// coroutine ends after about 24.
					if(totalScoreAlpha>12)yield break;
					yield return null;
				}
			}
			yield return null;
		}
	}	
}


[Serializable]
public class ScoreLine{
	public string user;
	public int score;
	public ScoreLine(string user, int score){
		this.user=user;
		this.score=score;
	}
}



[Serializable]
public class HighscoreTable{
	
	/// <summary>
	/// One ScoreLine per saved slot, in key order, added by FillScoreTable.
	/// </summary>
	public UnityScript.Lang.Array scores;
	
	/// <summary>
	/// Row of the newly inserted score, or -1 when nothing was added.
	/// </summary>
	public int highscoreIndex=-1;
	public bool highscoreEditFinished=false;

	public int userScore=-1;
	
	string johnDoe="Player";

	bool constructed=false;

	public HighscoreTable(){
		if(!constructed){
			scores=new UnityScript.Lang.Array();

			highscoreIndex=-1;
			highscoreEditFinished=false;
			userScore=-1;
			johnDoe="Player";
			
			constructed=true;
		}

		ValidateTable();
		FillScoreTable();

	}
	
	/// <summary>
	/// ValidateTable runs first so AddScore compares against a complete table. FillScoreTable runs
	/// last so the rows include the insert.
	/// </summary>
	public HighscoreTable(bool mayAdd, int userScore){
		if(!constructed){
			scores=new UnityScript.Lang.Array();

			highscoreIndex=-1;
			highscoreEditFinished=false;
			this.userScore=-1;
			johnDoe="Player";
			
			constructed=true;
		}

		ValidateTable();
		
		if(mayAdd){
			// The row starts with the default name, and the player edits it later in
			// DoHighScoreMenu.
			highscoreIndex=AddScore(johnDoe, userScore);
		}
		
		this.userScore=userScore;
		FillScoreTable();
	}
	
	/// <summary>
	/// Inserts at the first slot whose stored score is not above userScore, so ties go above
	/// existing entries. Later rows shift down and the last one drops off. With stored scores 10
	/// down to 1 and a score of 7, the new row goes to index 3, the old 7 moves to index 4, and the
	/// 1 is lost.
	/// </summary>
	int AddScore(string userName, int userScore){
		int SCORE_COUNT=10;//how many scores are saved//
		for(int i=0; i<SCORE_COUNT; i++){
			int oldScore=PlayerPrefs.GetInt("Score"+i, 0);
			
			// A score below every slot falls through to return -1.
			if(userScore<oldScore)continue;//not a highscore//
			
			//highscore! pop off a name & score as we go//
			string oldName=PlayerPrefs.GetString("Name"+i, johnDoe);
			
			//save score//
			PlayerPrefs.SetInt("Score"+i, userScore);
			PlayerPrefs.SetString("Name"+i, userName);
			
			//jump forward in list//
			int scoreIndex=i;
			// The shift loop reuses i, and the return inside it ends the outer loop after one
			// insert.
			i++;
			for(; i<SCORE_COUNT; i++){
				//get next line info//
				int nextScore=PlayerPrefs.GetInt("Score"+i, 0);
				string nextName=PlayerPrefs.GetString("Name"+i, johnDoe);
				
				//overwrite this spot//
				PlayerPrefs.SetInt("Score"+i, oldScore);
				PlayerPrefs.SetString("Name"+i, oldName);
				
				//move info over propenly//
				oldScore=nextScore;
				oldName=nextName;
			}
			
			//return what our addition index was so menu knows how to edit scores//
			return scoreIndex;
		}
		//will return highscoreIndex=-1 if not highscore//
		return -1;
	}
	
	void FillScoreTable(){
		int SCORE_COUNT=10;//how many scores are saved//
		for(int i=0; i<SCORE_COUNT; i++){
			// The "Error" and -1 defaults show only if a key is missing. Both constructors
			// validate the table before filling it.
			string name=""+PlayerPrefs.GetString("Name"+i, "Error");
			int score=PlayerPrefs.GetInt("Score"+i, -1);
			
			//extend scores list type dynamically//
			scores.Add(new ScoreLine(name, score));
		}
	}
	
	//resets the highscore when it is incomplete//
	void ValidateTable(){
		// Any of the twenty keys missing marks the table as incomplete. The null string default
		// and the -1 score default are how missing keys are detected.
		bool validTable=true;
		int SCORE_COUNT=10;//how many scores are saved//
		for(int i=0; i<SCORE_COUNT; i++){
			string name=PlayerPrefs.GetString("Name"+i, null);
			int score=PlayerPrefs.GetInt("Score"+i, -1);
			if(name==null || score==-1){
				validTable=false;
			}
		}
		
		if(!validTable){
			// Ten default rows with scores from 10 down to 1, written over all ten slots.
			object[][] highscores=new object[][]{
				new object[]{"Elisha", 10},
				new object[]{"Peppin", 9},
				new object[]{"Merlin", 8},
				new object[]{"Alex", 7},
				new object[]{"Nole", 6},
				new object[]{"Elselin", 5},
				new object[]{"Maz", 4},
				new object[]{"Mary", 3},
				new object[]{"Clair", 2},
				new object[]{"Ann", 1}
			};
			
			int i=0;
			foreach(object[] highscore in highscores){
				PlayerPrefs.SetString("Name"+i, (string)highscore[0]);
				PlayerPrefs.SetInt("Score"+i, (int)highscore[1]);
				i++;
			}
		}
	}
}
