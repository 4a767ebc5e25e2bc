/*
 * Shared static alert texts for the game's message display; the next-wave text carries a literal
 * $TIME token that nothing in this class fills in, and the final-barricade text breaks over two
 * lines.
 */
using UnityEngine;

[System.Serializable]
public class Language : MonoBehaviour
{
	/// <summary>
	/// Static and not readonly, so any script can read or overwrite these at run time.
	/// </summary>
	public static string MESSAGE_CIVILIANS_ATTACKED = "The civilians are under attack!";
	public static string MESSAGE_BARRICADE_DMG = "Enemies are damaging the barricades!";
	public static string MESSAGE_NME_APPROACHING = "Exploders are approaching the townhall!";
	public static string MESSAGE_BARRICADE_LOST = "We lost a barricade!";
	public static string MESSAGE_LAST_BARRICADE_LOST = "We lost the last barricade!\nThe civilians are now exposed!";
	public static string MESSAGE_NEXTWAVE = "Next wave in $TIME seconds";
}
