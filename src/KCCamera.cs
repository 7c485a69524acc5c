using System.Collections;
using UnityEngine;

/// <summary>
/// Camera that keeps hero and enemy in view: target 0 is the enemy (or centre) and target 1 the
/// hero. It stands _distance behind the hero on the side away from the enemy, _birdView above the
/// hero, and looks at the middle of the two (raised by focusHeight). An enemy farther than
/// _maxHeroEnemyDist counts as being at that distance.
/// </summary>
public class KCCamera : EWCamera
{
	public float _distance = 10;
	public float _birdView = 4;
	public float _maxHeroEnemyDist = 80;

	/// <summary>
	/// With one target it looks at that one from the current side; with none the current position
	/// and focus are kept.
	/// </summary>
	public override void UpdatePositionAndFocus(float deltaTime, Vector3 curPos, Vector3 curFocus, Transform[] targets, out Vector3 pos, out Vector3 focus)
	{
		Transform enemy = targets != null && targets.Length > 0 ? targets[0] : null;
		Transform hero = targets != null && targets.Length > 1 ? targets[1] : null;
		if (hero == null)
		{
			hero = enemy;
			enemy = null;
		}
		if (hero == null)
		{
			pos = curPos;
			focus = curFocus;
			return;
		}

		Vector3 heroPos = hero.position;
		Vector3 away;
		Vector3 center = heroPos;
		if (enemy != null)
		{
			Vector3 toEnemy = enemy.position - heroPos;
			if (toEnemy.magnitude > _maxHeroEnemyDist)
				toEnemy = toEnemy.normalized * _maxHeroEnemyDist;
			center = heroPos + toEnemy * 0.5f;
			away = -toEnemy;
		}
		else
		{
			away = curPos - heroPos;
		}
		away.y = 0;
		if (away.sqrMagnitude <= 1.1754944e-38f)
			away = -transform.forward;
		away.y = 0;
		away = away.sqrMagnitude > 1.1754944e-38f ? away.normalized : Vector3.back;

		focus = center + Vector3.up * focusHeight;
		pos = heroPos + away * _distance + Vector3.up * _birdView;
	}

	public override Hashtable Export()
	{
		var table = base.Export();
		table.Add("distance", _distance);
		table.Add("birdView", _birdView);
		table.Add("maxHeroEnemyDist", _maxHeroEnemyDist);
		return table;
	}

	public override void Import(Hashtable table)
	{
		base.Import(table);
		_distance = ReadFloat(table, "distance", _distance);
		_birdView = ReadFloat(table, "birdView", _birdView);
		_maxHeroEnemyDist = ReadFloat(table, "maxHeroEnemyDist", _maxHeroEnemyDist);
	}
}
