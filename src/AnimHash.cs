/*
 * Gives named constants for the Animator state hashes of hurt, locomotion, turning and several
 * skill states, each computed with Animator.StringToHash on a "Base."-prefixed state name when the
 * class is first used. HashToString turns a hash back into a readable name, first by comparing it
 * with each constant in turn, then by looking it up in a static dictionary that callers fill
 * through RegisterMapping and empty through DIsRegisterMapping. The dictionary is static, so a
 * mapping registered by one caller is seen by every caller until it is removed.
 */
using UnityEngine;
using System.Collections.Generic;

public class AnimHash
{
	//hurt 
	private static Dictionary<int, string> hashNameMap = new Dictionary<int, string>();
	/// <summary>
	/// Each hash is taken of the layer-qualified name "Base.&lt;state&gt;", so it only matches
	/// hashes built the same way, such as those the config classes build from "Base." plus a state
	/// name. The fields are static but not readonly, so assigning one changes every later
	/// comparison against it.
	/// </summary>
	public static int HURT_NOMAL = Animator.StringToHash("Base.normalHurt");
	public static int HURT_TINY = Animator.StringToHash("Base.tinyHurt");
	public static int HURT_SHOCK = Animator.StringToHash("Base.shockHurt");
	public static int HURT_KNOCKDOWN = Animator.StringToHash("Base.knockDown");
	public static int HURT_KNOCKBACK = Animator.StringToHash("Base.knockBack");
	public static int HURT_PARRYBACK = Animator.StringToHash("Base.parryBack");
	public static int HURT_PARRYFAIL = Animator.StringToHash("Base.parryFail");
	public static int HURT_FLYSTART = Animator.StringToHash("Base.hitFlyStart");
	public static int HURT_FLYEND = Animator.StringToHash("Base.hitFlyEnd");
	public static int HURT_EXTRA = Animator.StringToHash("Base.extraHurt");
	public static int HURT_DIZZY = Animator.StringToHash("Base.goDizzy");
	public static int HURT_LEVITATE1_START = Animator.StringToHash("Base.hitLevitate1_Start");
	public static int HURT_LEVITATE1_END = Animator.StringToHash("Base.hitLevitate1_End");
	public static int HURT_LEVITATE2_START = Animator.StringToHash("Base.hitLevitate2_Start");
	public static int HURT_LEVITATE2_END = Animator.StringToHash("Base.hitLevitate2_End");
	public static int HURT_LEVITATE1_CONTINUE = Animator.StringToHash("Base.hitLevitate1_Hurt");

	//idle
	public static int RUN_FAST = Animator.StringToHash("Base.run1_normal_loop");
	public static int IDLE = Animator.StringToHash("Base.idle1_normal_loop");
	/// <summary>
	/// RUN is built from the same state name as RUN_FAST, so the two fields hold equal hashes and
	/// compare equal wherever they are tested.
	/// </summary>
	public static int RUN = Animator.StringToHash("Base.run1_normal_loop");
	public static int JUMP_LEAVE = Animator.StringToHash("Base.jumpLeave1");
	public static int ATTACK_FAKE = Animator.StringToHash("Base.fakeAttack");

	public static int RUN_CIRCLE_BACKWARD =  Animator.StringToHash("Base.runCircleB1_normal_loop");
	public static int RUN_CIRCLE_FORWARD =  Animator.StringToHash("Base.runCircleF1_normal_loop");
	public static int RUN_CIRCLE_RIGHT =  Animator.StringToHash("Base.runCircleR1_normal_loop");
	public static int RUN_CIRCLE_LEFT =  Animator.StringToHash("Base.runCircleL1_normal_loop");

	//skill
	//counter
	public static int COUNTER_IDLE = Animator.StringToHash("Base.counter_loop");
	public static int COUNTER_RUN = Animator.StringToHash("Base.counter_run");

	//chongneng
	public static int HOLDCHARGE_START = Animator.StringToHash("Base.tornado_start");
	public static int HOLDCHARGE_LOOP = Animator.StringToHash("Base.tornado_loop");

	//blink
	public static int BLINKDASH = Animator.StringToHash("Base.transient_dash");
	public static int BLINKFINALMINOR = Animator.StringToHash("Base.transient_end");
	public static int BLINKFINALMAJOR = Animator.StringToHash("Base.transient_fire_end");

	//turn
	public static int TURNLEFT = Animator.StringToHash("Base.turn_left");
	public static int TURNRIGHT = Animator.StringToHash("Base.turn_right");
	public static int TURNBACK = Animator.StringToHash("Base.turn_back");
	public static int TURNMINOR = Animator.StringToHash("Base.turn_minor");
	/// <summary>
	/// Adds the entry only when the hash is absent, so the first name registered for a hash wins
	/// and later registrations of that hash are ignored until it is removed.
	/// </summary>
	public static void RegisterMapping(int hash, string name)
	{
		if(!hashNameMap.ContainsKey(hash))
		{
			hashNameMap.Add(hash, name);
		}
	}
	/// <summary>
	/// Removes the entry for the hash, whatever name it holds; an unregistered hash is ignored.
	/// </summary>
	public static void DIsRegisterMapping(int hash, string name)
	{
		if(hashNameMap.ContainsKey(hash))
		{
			hashNameMap.Remove(hash);
		}
	}
	public static string HashToString(int hash)
	{
		var _name = string.Empty;
		// The constants are tested before the registered dictionary, so a registered hash equal to
		// one of them is reported under the constant's name. The strings here must stay equal to
		// the ones passed to StringToHash above, or a state is reported under a different name.
		if(hash == HURT_NOMAL)
		{
			_name = "Base.normalHurt";
		}
		else if(hash == HURT_TINY)
		{
			_name = "Base.tinyHurt";
		}
		else if(hash == HURT_SHOCK)
		{
			_name = "Base.shockHurt";
		}
		else if(hash == HURT_KNOCKDOWN)
		{
			_name = "Base.knockDown";
		}
		else if(hash == HURT_KNOCKBACK)
		{
			_name = "Base.knockBack";
		}
		else if(hash == HURT_PARRYBACK)
		{
			_name = "Base.parryBack";
		}
		else if(hash == HURT_PARRYFAIL)
		{
			_name = "Base.parryFail";
		}
		else if(hash == HURT_FLYSTART)
		{
			_name = "Base.hitFlyStart";
		}
		else if(hash == HURT_FLYEND)
		{
			_name = "Base.hitFlyEnd";
		}
		else if(hash == HURT_EXTRA)
		{
			_name = "Base.extraHurt";
		}
		else if(hash == HURT_DIZZY)
		{
			_name = "Base.goDizzy";
		}
		else if(hash == HURT_LEVITATE1_START)
		{
			_name = "Base.hitLevitate1_Start";
		}
		else if(hash == HURT_LEVITATE1_END)
		{
			_name = "Base.hitLevitate1_End";
		}
		else if(hash == HURT_LEVITATE2_START)
		{
			_name = "Base.hitLevitate2_Start";
		}
		else if(hash == HURT_LEVITATE2_END)
		{
			_name = "Base.hitLevitate2_End";
		}
		else if(hash == HURT_LEVITATE1_CONTINUE)
		{
			_name = "Base.hitLevitate1_Hurt";
		}
		else if(hash == RUN_FAST)
		{
			_name = "Base.run1_normal_loop";
		}
		else if(hash == IDLE)
		{
			_name = "Base.idle1_normal_loop";
		}
		else if(hash == RUN)
		{
			_name = "Base.run1_normal_loop";
		}
		else if(hash == JUMP_LEAVE)
		{
			_name = "Base.jumpLeave1";
		}
		else if(hash == ATTACK_FAKE)
		{
			_name = "Base.fakeAttack";
		}
		else if(hash == RUN_CIRCLE_BACKWARD)
		{
			_name = "Base.runCircleB1_normal_loop";
		}
		else if(hash == RUN_CIRCLE_FORWARD)
		{
			_name = "Base.runCircleF1_normal_loop";
		}
		else if(hash == RUN_CIRCLE_RIGHT)
		{
			_name = "Base.runCircleR1_normal_loop";
		}
		else if(hash == RUN_CIRCLE_LEFT)
		{
			_name = "Base.runCircleL1_normal_loop";
		}
		else if(hash == COUNTER_IDLE)
		{
			_name = "Base.counter_loop";
		}
		else if(hash == COUNTER_RUN)
		{
			_name = "Base.counter_run";
		}
		else if(hash == HOLDCHARGE_START)
		{
			_name = "Base.tornado_start";
		}
		else if(hash == HOLDCHARGE_LOOP)
		{
			_name = "Base.tornado_loop";
		}
		else if(hash == BLINKDASH)
		{
			_name = "Base.transient_dash";
		}
		else if(hash == BLINKFINALMINOR)
		{
			_name = "Base.transient_end";
		}
		else if(hash == BLINKFINALMAJOR)
		{
			_name = "Base.transient_fire_end";
		}
		else if(hash == TURNLEFT)
		{
			_name = "Base.turn_left";
		}
		else if(hash == TURNRIGHT)
		{
			_name = "Base.turn_right";
		}
		else if(hash == TURNBACK)
		{
			_name = "Base.turn_back";
		}
		else if(hash == TURNMINOR)
		{
			_name = "Base.turn_minor";
		}
		else if (AnimHash.hashNameMap.ContainsKey(hash))
			_name = AnimHash.hashNameMap[hash];
		else
		{
			// Hashes that are neither constants nor registered come out as "N/A".
			_name = "N/A";
		}
		// Every "Base." substring is removed, so HURT_TINY yields "tinyHurt" and a registered
		// "Base.attack1" yields "attack1"; a name registered without the prefix comes back
		// unchanged.
		_name = _name.Replace("Base.", string.Empty);
		return _name;
	}
}
