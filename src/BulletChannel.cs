/// <summary>
/// Its state coroutine activates the damage receiver, copies the first hit entry's effects into the
/// attack info with a five-second effect time, then idles each frame until dead.
/// </summary>
public class BulletChannel : EWBullet
{
	protected override System.Collections.IEnumerator STATE()
	{
		_inState = true;
		
		if(null != _damageReceiver)
		{
			_damageReceiver.ActiveLogic();
		}
		
		if(_hitInfo.Length > 0)
		{
			_attackInfo._hitType = _hitInfo[0]._hitType;
			_attackInfo._petrify = _hitInfo[0]._petrify;
			_attackInfo._moveSpeedDelta = _hitInfo[0]._moveSpeedDelta;
			_attackInfo._animPlaySpeedDelta = _hitInfo[0]._animPlaySpeedDelta;
			
			_attackInfo._effectTime = 5.0f;
		}
		
		while(_inState)
		{
			if(_isDead)
			{
				_inState = false;
			}
			
			yield return null;
		}
	}
}
