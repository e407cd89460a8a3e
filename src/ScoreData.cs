/*
 * One entry in the high-score table: a name, empty by default, and a score.
 */
using UnityEngine;
using branoren;

public class ScoreData
{
	public string name = string.Empty;
	public float score;
}
