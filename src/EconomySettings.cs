using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This script contains constant game settings as static members.
/// </summary>
public static class EconomySettings
{
	//the lives value is limited to this number
	public static int maxLives = 9999;

	//the max. wildcards a player can have
	public static int maxWildcards = 999;

	//how many lives does the player receive from the timer?
	public static int livesFromTimer = 1;

	//how many lives does a player have when starting the game for the first time?
	public static int startingLives = 100;

	//how many wildcards does a player have when starting the game for the first time?
	public static int startingWildcards = 5;

	public static int lowLivesAmount = 20;

	//how many lives the player will be awarded for reaching a new record
	public static int livesForRecord = 5;

	public static int wildcardsForArenaUnlock = 1;

	public static int livesBonusForUnlockPurchase = 300;

	public static int wildcardsBonusForUnlockPurchase = 0;

	public static int livesBonusForRemoveAdPurchase = 50;

	public static int wildcardsBonusForRemoveAdPurchase = 0;

	//bonus for unlock and remove ad and vice versa!
	public static int livesBonusForUnlockAndRemovePurchase = 400;

	public static int wildcardsBonusForUnlockAndRemovePurchase = 0;

	/// <summary>
	/// For each puzzle, there are 5 time values which are the winnig times for each star rating. These are the good old times.
	/// </summary>
	public static Dictionary<int, float[]> timesForLevel = new Dictionary<int, float[]>() 
	{
		{ 1, new float[] {31, 24, 18, 12, 9} },  //1 		
		{ 2, new float[] {66, 52, 37, 25, 18} },  //2		
		{ 3, new float[] {121, 91, 60, 35, 20} },  //3		
		{ 4, new float[] {113, 86, 58, 36, 22} },  //4		
		{ 5, new float[] {166, 123, 81, 45, 24} },  //5		
		{ 6, new float[] {199, 150, 100, 59, 34} },  //6		
		{ 7, new float[] {163, 126, 88, 57, 38} },  //7		
		{ 8, new float[] {182, 139, 96, 60, 38} },  //8		
		{ 9, new float[] {162, 127, 91, 62, 44} },  //9		
		{ 10, new float[] {146, 115, 83, 57, 41} },  //10		
		{ 11, new float[] {176, 139, 101, 70, 51} },  //11		
		{ 12, new float[] {147, 115, 83, 56, 40} },  //12		
		{ 13, new float[] {210, 164, 117, 78, 55} },  //13		
		{ 14, new float[] {172, 133, 95, 62, 43} },  //14		
		{ 15, new float[] {125, 100, 74, 53, 40} },  //15		
		{ 16, new float[] {149, 119, 90, 65, 50} },  //16		
		{ 17, new float[] {173, 134, 96, 63, 44} },  //17		
		{ 18, new float[] {187, 143, 99, 62, 40} },  //18		
		{ 19, new float[] {95, 75, 55, 38, 28} },  //19		
		{ 20, new float[] {98, 79, 60, 44, 34} },  //20		
		{ 21, new float[] {171, 132, 92, 60, 40} },  //21		
		{ 22, new float[] {160, 122, 84, 52, 33} },  //22		
		{ 23, new float[] {205, 156, 107, 66, 42} },  //23		
		{ 24, new float[] {170, 133, 95, 64, 45} },  //24		
		{ 25, new float[] {154, 123, 93, 67, 52} },  //25		
		{ 26, new float[] {191, 149, 108, 73, 52} },  //26		
		{ 27, new float[] {198, 153, 108, 71, 48} },  //27		
		{ 28, new float[] {196, 154, 112, 77, 56} },  //28		
		{ 29, new float[] {296, 231, 166, 112, 79} },  //29		
		{ 30, new float[] {294, 230, 167, 114, 82} },  //30		
		{ 31, new float[] {239, 184, 129, 83, 55} },  //31		
		{ 32, new float[] {261, 200, 139, 88, 58} },  //32		
		{ 33, new float[] {442, 340, 238, 153, 102} },  //33		
		{ 34, new float[] {434, 336, 238, 157, 108} },  //34		
		{ 35, new float[] {276, 218, 159, 110, 81} },  //35		
		{ 36, new float[] {329, 253, 177, 113, 75} },  //36		
		{ 37, new float[] {211, 162, 112, 71, 46} },  //37		
		{ 38, new float[] {321, 247, 173, 111, 74} },  //38		
		{ 39, new float[] {317, 246, 175, 116, 81} },  //39		
		{ 40, new float[] {477, 358, 238, 139, 79} },  //40		
		{ 41, new float[] {319, 245, 170, 108, 71} },  //41		
		{ 42, new float[] {204, 159, 114, 77, 54} },  //42		
		{ 43, new float[] {336, 260, 185, 122, 84} },  //43		
		{ 44, new float[] {307, 238, 169, 112, 77} },  //44		
		{ 45, new float[] {269, 208, 148, 97, 67} },  //45		
		{ 46, new float[] {362, 280, 199, 131, 90} },  //46		
		{ 47, new float[] {336, 260, 185, 122, 84} },  //47		
		{ 48, new float[] {374, 290, 206, 136, 94} },  //48		
		{ 49, new float[] {264, 205, 145, 96, 66} },  //49		
		{ 50, new float[] {308, 239, 169, 112, 77} },  //50		
		{ 51, new float[] {352, 273, 194, 128, 88} },  //51		
		{ 52, new float[] {286, 222, 158, 104, 72} },  //52		
		{ 53, new float[] {242, 188, 133, 88, 61} },  //53		
		{ 54, new float[] {220, 171, 121, 80, 55} }   //54	
	};

	/// <summary>
	/// Every array in timesForLevel must have exactly this many entries.
	/// </summary>
	public static int timesCountForEachLevel = 5;

	//the max points awarded for each puzzle
	public static int maxPointsForLevel = 5;

	/// <summary>
	/// This maps each arena number to the points needed to unlock it, and the points rise with the
	/// arena number. Arena 1 needs 0, so it is open from the start. Arena 4, for example, needs 60.
	/// </summary>
	public static Dictionary<int, int> arenaUnlockValues = new Dictionary<int, int>()
	{
		{ 1, 0 },  //1
		{ 2, 15 },  //2
		{ 3, 30 },
		{ 4, 60 },
		{ 5, 90 },
		{ 6, 120 },
		{ 7, 160 },
		{ 8, 190 },
		{ 9, 220 },
		{ 10, 250 }
	};

	/// <summary>
	/// Convinience call.
	/// </summary>
	public static int GetUnlockPointsForArena(int arenaNumber)
	{
		// Arena numbers outside 1 to 10 return -1, so callers must treat -1 as "no such arena"
		// rather than as a point value.
		if (!arenaUnlockValues.ContainsKey(arenaNumber))
		{
			return -1;
		}

		// The key check above keeps this lookup from throwing KeyNotFoundException.
		return arenaUnlockValues[arenaNumber];
	}

}//end class
