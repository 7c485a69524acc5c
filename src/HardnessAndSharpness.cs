/*
 * Turns an attack's sharpness against a target's hardness into slowdown settings for an
 * AniSpeedAgent. The difference is clamped to ±100 and scaled to -1..1, and the other parameters
 * are derived from it and the static tuning values.
 */
using UnityEngine;

public class HardnessAndSharpness 
{
    //锋利与坚硬
	protected static float _hitSpeedDown = 30;
    protected static float _hitSpeedUp = 70;
    protected static float _hitSpeedMin = 0.02f;
    protected static float _hitSpeedMinTime = 0.05f;
    protected static float _hitSpeedMinLastTime = 0.05f;

    protected static int _sharpnessIncreaseByHit = 80;     
	
	/// <summary>
	/// 设置动画播放速度
	/// </summary>	
	public static void SetAniSpeed(int sharpness, int hardness, AniSpeedAgent asa, int hitTargetCount, float dumpReduce)
    {
        // Each target hit adds 80 scaled by dumpReduce, truncated: sharpness 50, 2 hits,
        // dumpReduce 0.5 gives 130.
        sharpness = sharpness + (int)(hitTargetCount * _sharpnessIncreaseByHit * dumpReduce);
        // Only a total of exactly 9999 skips the slowdown.
        if (sharpness == 9999)
        {            
            return;            
        }

		// With hardness zero or below nothing is sent to the agent.
		if(hardness > 0)
		{
            // Sharpness 0 against hardness 50 becomes 1, giving a difference of -0.49.
            if (sharpness <= 0 || sharpness - hardness <= -100)
                sharpness = 1;

            float F_dValue = sharpness - hardness;
            F_dValue = Mathf.Clamp(F_dValue, -100.0f, 100.0f);
            F_dValue /= 100.0f;

            // A difference of 0.6 gives 12, raised to the floor of 15, and -1 gives 60.
            float F_minSpeed = HardnessAndSharpness._hitSpeedDown - F_dValue * HardnessAndSharpness._hitSpeedDown;
            if (F_minSpeed < HardnessAndSharpness._hitSpeedDown / 2)
                F_minSpeed = HardnessAndSharpness._hitSpeedDown / 2;

            // Ranges from 35 at -1 to 105 at 1.
            float F_maxSpeed = HardnessAndSharpness._hitSpeedUp + HardnessAndSharpness._hitSpeedUp * (F_dValue / 2);
            
            float F_minPlaySpeed = HardnessAndSharpness._hitSpeedMin;
            if (F_dValue > 0)
                F_minPlaySpeed = HardnessAndSharpness._hitSpeedMin + F_dValue / 10;
            // Both times fall to 0 at a difference of 1 and double to 0.1 at -1.
            float F_minPlayTime = HardnessAndSharpness._hitSpeedMinTime - F_dValue * HardnessAndSharpness._hitSpeedMinTime;
            float F_minPlayLastTime = HardnessAndSharpness._hitSpeedMinLastTime - F_dValue * HardnessAndSharpness._hitSpeedMinLastTime;

            asa.SlowDownAnimation(F_minSpeed, F_maxSpeed, F_minPlaySpeed, F_minPlayTime, F_minPlayLastTime, dumpReduce); 
		}
	}	
}
