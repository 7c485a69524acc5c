/// <summary>
/// Serializable tuning values: three recovery speeds defaulting to 0.1 and a recover pause
/// defaulting to 2.
/// </summary>
[System.Serializable]
public class PetrifyStatConfig {
    public float _moveSpeedFactorRecoverSpeed = 0.1f;
    public float _animPlaySpeedFactorRecoverSpeed = 0.1f;
    public float _animMoveSpeedFactorRecoverSpeed = 0.1f;
    public float _recoverPause = 2;
}
