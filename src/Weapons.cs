/*
 * Integer weapon identifiers 0 to 4, read statically without any instance.
 */
using UnityEngine;
using System;

[Serializable]
public class Weapons : MonoBehaviour
{
	public static int PISTOL = 0;
	public static int FAMAS = 1;
	public static int RPG = 2;
	public static int RADIO = 3;
	public static int MINIGUN = 4;
}
