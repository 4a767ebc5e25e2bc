/*
 * Tracks score from hit events. AddEvent collects hits into a ScoreGroup whose timer restarts on
 * each hit, and once scoreTimeout passes without a hit, Update calls ApplyScore to price the group
 * and load the result into the ScorePair. Update then holds the pair for scorePairTimeout and
 * rolls its points into the running score over scorePairFadeout. ApplyTotalScore builds the
 * end-of-round summary. Only one instance is allowed at a time, through a static reference that
 * OnGameEnded clears.
 */
using UnityEngine;

public enum ScoreEvent { NONE, BODY, HEAD, EXPLODE };

[System.Serializable]
public class ScorePair
{
	public int score;
	public int bonusScore;
	
	public float timer;
	public float alpha;
	
	public int rollScoreTotal;
	public float rollScoreSpeed;
	
	public ScorePair()
	{
		score = 0;
		bonusScore = 0;
		// An infinite timer keeps a fresh pair past its timeout, so Update rolls in nothing until
		// the first Reset.
		timer = Mathf.Infinity;
		alpha = 0;
		rollScoreTotal = 0;
		rollScoreSpeed = 0;
	}
	
	public void Reset()
	{
		score = 0;
		bonusScore = 0;
		timer = 0;
		alpha = 1;
		rollScoreTotal = 0;
	}
}

[System.Serializable]
public class TotalScore
{
	public int roundScore;
	public int timeLeft;
	public int civiliansLeft;
	public int maxKillchain;
	public int chickens;
	public bool hasWon;
	
	public TotalScore()
	{
		roundScore = 0;
		timeLeft = 0;
		civiliansLeft = 0;
		maxKillchain = 0;
		chickens = 0;
		hasWon = false;
	}
}

[System.Serializable]
public class ScoreGroup
{
	public int damage;
	public int numBodyEvents;
	public int numHeadEvents;
	public int numExplodeEvents;
	
	public float timer;
	public float alpha;
	
	public ScoreGroup()
	{
		// Starting at infinity makes the first AddEvent reset the group and leaves alpha at 0
		// until then.
		timer = Mathf.Infinity;
		alpha = 0;
	}
	
	public void Reset()
	{
		damage = 0;
		numBodyEvents = 0;
		numHeadEvents = 0;
		numExplodeEvents = 0;
		
		timer = Mathf.Infinity;
		alpha = 1;
	}
	
	public void Apply(TotalScore ts)
	{
		int numTotalEvents = numBodyEvents + numHeadEvents + numExplodeEvents;
		if (numTotalEvents > ts.maxKillchain)
			ts.maxKillchain = numTotalEvents;
	}
}

[System.Serializable]
public class ScoreSystem : MonoBehaviour
{
	private static ScoreSystem instance = null;
	
	public int bodyHitScoreMultiplier = 50;
	public int bodyHitBonusScoreMultiplier = 100;
	public int headHitScoreMultiplier = 100;
	public int headHitBonusScoreMultiplier = 250;
	public int explodeHitScoreMultiplier = 250;
	public int explodeHitBonusScoreMultiplier = 300;
	public float scoreTimeout = 5;
	public float scoreFadeout = 1;
	public float scorePairTimeout = 3;
	public float scorePairFadeout = 1;
	
	private int score = 0;
	private ScorePair scorePair = new ScorePair();
	private int chickensKilled = 0;
	private ScoreGroup currentScoreGroup = new ScoreGroup();
	private TotalScore totalScore = new TotalScore();
	
	public void Awake()
	{
		if (instance)
			throw new System.Exception("ScoreSystem should be singleton!");
		
		instance = this;
		
		// Each ApplyScore comes at least scoreTimeout after the one before, so this check lets a
		// pair finish rolling in before the next ApplyScore resets it and drops its unrolled
		// points.
		if (scorePairTimeout + scorePairFadeout >= scoreTimeout)
			throw new System.Exception("scorePairTimeout + scorePairFadeout should be less than scoreTimeout.");
	}
	
	public void Start()
	{
	}
	
	public static ScoreSystem GetInstance()
	{
		return instance;
	}
	
	public void AddEvent(ScoreEvent @event, int buckets)
	{
		if (currentScoreGroup.timer > scoreTimeout)
			currentScoreGroup.Reset();
		
		switch (@event)
		{
		case ScoreEvent.BODY:
			currentScoreGroup.numBodyEvents ++;
			break;

		case ScoreEvent.HEAD:
			currentScoreGroup.numHeadEvents ++;
			break;
			
		case ScoreEvent.EXPLODE:
			currentScoreGroup.numExplodeEvents ++;
			break;
			
		case ScoreEvent.NONE:
			break;
		}
		
		currentScoreGroup.damage += buckets;
		
		currentScoreGroup.timer = 0;
	}
	
	public void ApplyScore()
	{
		// Setting the timer exactly to scoreTimeout sends Update into the fade branch, starting
		// from full alpha.
		currentScoreGroup.timer = scoreTimeout;
		
		// For example, 3 body hits and 1 head hit give 3*50 + 1*100 = 250 base. Every hit beyond
		// the first of its kind adds a bonus, here (3-1)*100 = 200.
		int scorePairMoney = 	currentScoreGroup.numBodyEvents 	* 	bodyHitScoreMultiplier + 
								currentScoreGroup.numHeadEvents		*	headHitScoreMultiplier + 
								currentScoreGroup.numExplodeEvents	*	explodeHitScoreMultiplier;
		
		int scorePairBonusMoney = 0;
		
		if (currentScoreGroup.numBodyEvents > 1)
			scorePairBonusMoney += (currentScoreGroup.numBodyEvents - 1) 	* bodyHitBonusScoreMultiplier;
		
		if (currentScoreGroup.numHeadEvents > 1)
			scorePairBonusMoney += (currentScoreGroup.numHeadEvents - 1) 	* headHitBonusScoreMultiplier;
		
		if (currentScoreGroup.numExplodeEvents > 1)
			scorePairBonusMoney += (currentScoreGroup.numExplodeEvents - 1)	* explodeHitBonusScoreMultiplier;
		
		currentScoreGroup.Apply(totalScore);
		
		scorePair.Reset();
		scorePair.score = scorePairMoney;
		scorePair.bonusScore = scorePairBonusMoney;
	}
	
	public void Update()
	{
		//ScoreGroup
		if (currentScoreGroup.timer < scoreTimeout)
		{
			currentScoreGroup.timer += Time.deltaTime;
			
			if (currentScoreGroup.timer > scoreTimeout)
				ApplyScore();
		}
		else
		{
			currentScoreGroup.timer += Time.deltaTime;
			float scoreFadeoutTimer = currentScoreGroup.timer - scoreTimeout;
			
			if (scoreFadeoutTimer < scoreFadeout)
				currentScoreGroup.alpha = 1 - scoreFadeoutTimer / scoreFadeout;
			else
				currentScoreGroup.alpha = 0;
		}
		
		//ScorePair
		if (scorePair.timer < scorePairTimeout)
		{
			scorePair.timer += Time.deltaTime;
			// The speed is set so the pair's whole total would roll in over scorePairFadeout; 450
			// points over 1 s gives 450 per second.
			scorePair.rollScoreSpeed = (scorePair.score + scorePair.bonusScore) / scorePairFadeout;
		}
		else
		{
			scorePair.timer += Time.deltaTime;
			
			float scorePairFadeoutTimer = scorePair.timer - scorePairTimeout;
			
			if (scorePairFadeoutTimer < scorePairFadeout)
			{
				scorePair.alpha = 1 - scorePairFadeoutTimer / scorePairFadeout;
				// Truncating each frame's share leaves a remainder, which the final branch adds so
				// the pair's total lands in score. After that the remainder is 0 each frame.
				int addThisRollScore = (int)(Time.deltaTime * scorePair.rollScoreSpeed);
				score += addThisRollScore;
				scorePair.rollScoreTotal += addThisRollScore;
			}
			else
			{
				int remainingRollScore = scorePair.score + scorePair.bonusScore - scorePair.rollScoreTotal;
				score += remainingRollScore;
				scorePair.rollScoreTotal += remainingRollScore;
				scorePair.alpha = 0;
			}
		}
	}
	
	public int GetScore()
	{
		return score;
	}
	
	public ScoreGroup GetCurrentScoreGroup()
	{
		return currentScoreGroup;
	}
	
	public ScorePair GetScorePair()
	{
		return scorePair;
	}

	public TotalScore ApplyTotalScore(bool hasWon)
	{
		// Time left, civilians left and chickens are filled in only on a win; otherwise they keep
		// their earlier values.
		totalScore.roundScore = score;
		totalScore.hasWon = hasWon;
		
		if (hasWon)
		{
			totalScore.timeLeft = FLHUD.GetInstance().GetTimeLeft();
			totalScore.civiliansLeft = (int)FLSystem.GetInstance().GetCiviliansLeft();
			
			totalScore.chickens = chickensKilled;
		}
		
		return totalScore;
	}
	
	public void OnGameEnded()
	{
		// Clearing the reference lets the next ScoreSystem's Awake pass the singleton check.
		instance = null;
	}
	
	public void ChickenKilled()
	{
		chickensKilled ++;
	}
}
