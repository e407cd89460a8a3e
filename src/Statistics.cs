/*
 * Plain public fields for play statistics: games played, scores, play times, and counts per bonus
 * and obstacle kind. Nothing here computes them.
 */
using UnityEngine;
using branoren;

public class Statistics
{
	public int totalGamePlayed;
	
	public float highScore;
	public float lastScore;
	public float averageScore;
	
	public float totalPlayTime;
	public float longestPlayTime;
	public float lastPlayTime;
	
	public int bonusWeightUsed;
	public int bonusEneryDrinkUsed;
	public int bonusRocketUsed;
	
	public int bonusCherryUsed;
	public int bonusBananaUsed;
	public int bonusStrawberryUsed;
	
	public int shakedDownByCandy;
	public int shakedDownByPropeller;
	
	public int blockedByObstacle;
	public int swallowedByBlackHole;
}
