/*
 * Holds global static switches and counters that any code can read or set. Awake publishes the
 * component as Instance, so the most recently awakened instance wins and Instance stays null until
 * one has awoken.
 */
using UnityEngine;

public class LogicCheatManager : MonoBehaviour
{
    public static bool _cheatForCostNoEnergy = false;
    public static int _flashMode = 0;
    public static bool _showAttackInfo = false;
    public static bool _noCDTime = false;
    public static float _netDelay = -0.300f;
    public static float[] _elemCheat = new float[5];
    public static bool _enableElemTest = false;
    public static bool _dpsCount = false;
    public static bool _chargeWithNoKeyHold = false;

    public static float _damageTotal;
    public static int _hitCount;
    public static float _hitTime;

    private static LogicCheatManager _inst;
    public static LogicCheatManager Instance { get { return _inst;} } 

   void Awake()
   {
       _inst = this;
   }    
}
