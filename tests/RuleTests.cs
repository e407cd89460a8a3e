/*
 * Tests rules that run without frames: the ordering of the static high-score table, how
 * MonoBehaviourDispatcher calls and removes listeners during a dispatch, and the number, angle,
 * vector and matrix helpers. The table test calls resetScores first because other tests leave
 * entries in the shared table.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using Xunit;
using branoren;

/// <summary>
/// Rules that need no frame loop: the high-score table, event dispatching and the helpers.
/// </summary>
public class RuleTests
{
	/// <summary>
	/// addToHighScores takes the name and the score from these statics, so both are set first.
	/// </summary>
	static void addScore(string name, float score)
	{
		SettingManager.playerLastName = name;
		SettingManager.score = score;
		SettingManager.addToHighScores();
	}

	[Fact]
	public void highScoreTableKeepsItsOrder()
	{
		SettingManager.resetScores();
		addScore("a", 900);
		addScore("b", 500);
		addScore("c", 300);
		SettingManager.score = 600;
		// 600 beats 500 in a table of three, so reachHighScore is true.
		Assert.True(SettingManager.reachHighScore());
		addScore("d", 600);
		// A tie goes below the equal score already there: tie (500) lands after b (500), giving a,
		// d, b, tie, c.
		addScore("tie", 500);
		Assert.Equal(new string[] { "a", "d", "b", "tie", "c" }, new string[] { SettingManager.scoreList[0].name, SettingManager.scoreList[1].name,
			SettingManager.scoreList[2].name, SettingManager.scoreList[3].name, SettingManager.scoreList[4].name });
		Assert.Equal(900, SettingManager.getHighestScore());

		// Five entries of 100 fill the table to ten. A further 100 only equals the lowest, so it
		// doesn't qualify, and adding it anyway leaves e4 in the last slot.
		for (int i = 0; i < 5; i++) addScore("e" + i, 100);
		SettingManager.score = 100;
		Assert.False(SettingManager.reachHighScore());
		addScore("late", 100);
		Assert.Equal("e4", SettingManager.scoreList[9].name);

		// resetScores also clears the current score and the last player name.
		SettingManager.resetScores();
		Assert.Equal(0, SettingManager.score);
		Assert.Equal(string.Empty, SettingManager.playerLastName);
		Assert.Equal(0, SettingManager.getHighestScore());
	}

	[Fact]
	public void dispatcherCallsListenersInOrderUntilOneStops()
	{
		MonoBehaviourDispatcher dispatcher = new GameObject("dispatcher", typeof(MonoBehaviourDispatcher)).GetComponent<MonoBehaviourDispatcher>();
		List<string> calls = new List<string>();
		Function first = e => { calls.Add("first"); Assert.Same(dispatcher, e.target); };
		Function stopper = e => { calls.Add("stop"); e.stopPropagation(); };
		Function last = e => calls.Add("last");
		dispatcher.addEventListener("change", first);
		dispatcher.addEventListener("change", stopper);
		dispatcher.addEventListener("change", last);

		// first sees the dispatcher as target. stopper stops propagation, so last is not called,
		// yet dispatchEvent still returns true.
		Assert.True(dispatcher.dispatchEvent(new CustomEvent("change")));
		Assert.Equal(new string[] { "first", "stop" }, calls);

		dispatcher.removeEventListener("change", stopper);
		calls.Clear();
		dispatcher.dispatchEvent(new CustomEvent("change"));
		Assert.Equal(new string[] { "first", "last" }, calls);

		Function once = null;
		// last is now registered twice, and duplicates are kept: the order is first, last, once,
		// last. once removes itself mid-dispatch without the later copy of last being skipped.
		once = e => { calls.Add("once"); dispatcher.removeEventListener("change", once); };
		dispatcher.addEventListener("change", once);
		dispatcher.addEventListener("change", last);
		calls.Clear();
		dispatcher.dispatchEvent(new CustomEvent("change"));
		Assert.Equal(new string[] { "first", "last", "once", "last" }, calls);
		dispatcher.removeEventListener("change", last);

		// Each removeEventListener drops one copy, so after first and one last go, a copy of last
		// remains and hasEventListener is still true.
		dispatcher.removeEventListener("change", first);
		Assert.True(dispatcher.hasEventListener("change"));
		dispatcher.removeEventListener("change", last);
		Assert.False(dispatcher.willTrigger("change"));
		// With no listeners left, dispatchEvent returns false.
		Assert.False(dispatcher.dispatchEvent(new CustomEvent("change")));
	}

	[Fact]
	public void helpersFormatParseAndCompare()
	{
		// The invariant culture fixes '.' as the decimal mark and ',' as the thousands mark;
		// formatToInt rounds 12345.6 up to 12,346.
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		Assert.Equal("3.14", NumberFormatter.format(3.14159f));
		Assert.Equal("12,346", NumberFormatter.formatToInt(12345.6f));
		Assert.Equal("0", NumberFormatter.formatToInt(0f));

		// normalizeAngle wraps into one turn: -1 becomes 2 pi - 1, 7 becomes 7 - 2 pi, and PI2
		// itself becomes 0.
		Assert.Equal(2 * Mathf.PI - 1, Utils.normalizeAngle(-1f), 4);
		Assert.Equal(7 - 2 * Mathf.PI, Utils.normalizeAngle(7f), 4);
		Assert.Equal(0f, Utils.normalizeAngle(Utils.PI2), 4);

		Vector3 parsed = Utils.parseVector3("(1.5, -2, 3)");
		Assert.Equal(new float[] { 1.5f, -2f, 3f }, new float[] { parsed.x, parsed.y, parsed.z });

		// Approx is strict: a distance of exactly 0.5 fails against a tolerance of 0.5. compare
		// accepts a difference of exactly 0.5 and rejects 0.75.
		Assert.True(Utils.Approx(Vector3.zero, new Vector3(0.25f, 0, 0), 0.5f));
		Assert.False(Utils.Approx(Vector3.zero, new Vector3(0.5f, 0, 0), 0.5f));
		Assert.True(Utils.compare(1f, 1.5f, 0.5f));
		Assert.False(Utils.compare(1f, 1.75f, 0.5f));
	}

	[Fact]
	public void transformMatrixComesApartIntoPositionRotationAndScale()
	{
		Quaternion rotation = Quaternion.Euler(30, 45, 60);
		// The columns are the rotated axes scaled by 2, 3 and 4, and the last column is the
		// translation. The helpers must return position (1, 2, 3) and scale (2, 3, 4). The
		// rotation is checked by turning a probe vector, since q and -q give the same rotation.
		Vector3 x = rotation * new Vector3(2, 0, 0), y = rotation * new Vector3(0, 3, 0), z = rotation * new Vector3(0, 0, 4);
		Matrix4x4 matrix = new Matrix4x4();
		matrix.m00 = x.x; matrix.m10 = x.y; matrix.m20 = x.z;
		matrix.m01 = y.x; matrix.m11 = y.y; matrix.m21 = y.z;
		matrix.m02 = z.x; matrix.m12 = z.y; matrix.m22 = z.z;
		matrix.m03 = 1; matrix.m13 = 2; matrix.m23 = 3; matrix.m33 = 1;

		Assert.Equal("(1.0, 2.0, 3.0)", Matrix4x4Utils.extractPosition(matrix).ToString());
		Assert.Equal("(2.0, 3.0, 4.0)", Matrix4x4Utils.extractScale(matrix).ToString());
		Vector3 probe = new Vector3(0.3f, -0.5f, 0.8f);
		Assert.True(Vector3.Distance(rotation * probe, Matrix4x4Utils.extractRotation(matrix) * probe) < 1e-4f);
	}
}
