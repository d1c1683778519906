/*
 * Per-unit component that holds one effect instance per runtime type, the list of active effects,
 * and one coroutine that ticks and expires them about once a second. Create registers the
 * instances. ActivateOrRefreshBuff starts the coroutine only when nothing was active. The
 * coroutine stops when the list empties or when ClearAllBuffDebuffs runs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BuffDebuffManager : MonoBehaviour {
	private Dictionary<System.Type, BuffDebuff> _buffDebuffs = new Dictionary<System.Type, BuffDebuff>();
	private List<BuffDebuff> _activeBuffDebuffs = new List<BuffDebuff>();
	public static BuffDebuffManager Create (LivingUnit owner, params BuffDebuff[] availableBuffDebuffs)
	{
		BuffDebuffManager buffDebuffManager = owner.gameObject.AddComponent<BuffDebuffManager>();
		foreach(BuffDebuff buffDebuff in availableBuffDebuffs)
		{
			// Dictionary.Add throws on a second instance of the same class.
			buffDebuffManager._buffDebuffs.Add(buffDebuff.GetType(), buffDebuff);
			buffDebuff.forUnit = owner;
		}
		
		return buffDebuffManager;
	}
	
	public void ActivateOrRefreshBuff<T>()
	{
		bool startCoroutine = false;
		if(_activeBuffDebuffs.Count == 0)
		{
			startCoroutine = true;
		}
		
		// Throws KeyNotFoundException for an unregistered T; refreshing an effect that is already
		// active only restarts its duration.
		BuffDebuff buffDebuff = _buffDebuffs[typeof(T)];
		if(!buffDebuff.active)
		{
			_activeBuffDebuffs.Add(buffDebuff);
		}
		buffDebuff.active = true;
		buffDebuff.activationTime = Time.time;
		buffDebuff.ActivateOrRefresh();
		if(startCoroutine)
		{
			StartCoroutine(UpdateBuffDebuffStatesCR());
		}
	}
	
	public void ClearAllBuffDebuffs()
	{
		foreach(BuffDebuff buffDebuff in _activeBuffDebuffs)
		{
			EndBuffDebuff(buffDebuff);
		}
		_activeBuffDebuffs.Clear();
		
		StopAllCoroutines();
	}	
	
	private void EndBuffDebuff (BuffDebuff buffDebuff)
	{
		buffDebuff.active = false;
		buffDebuff.End();
	}
	
	private IEnumerator UpdateBuffDebuffStatesCR ()
	{
		while(true)
		{
			// Counting down keeps RemoveAt from skipping entries.
			for( int i = _activeBuffDebuffs.Count - 1; i >= 0; i--)
			{
				BuffDebuff buffDebuff = _activeBuffDebuffs[i];
				// The test uses strict > and runs once a second: an effect with duration 5
				// activated at t=10 still ticks near t=15 and ends near t=16.
				if( Time.time - buffDebuff.activationTime > buffDebuff.duration )
				{
					_activeBuffDebuffs.RemoveAt(i);
					EndBuffDebuff(buffDebuff);
					if(_activeBuffDebuffs.Count == 0)
					{
						StopAllCoroutines();
					}
				}
				else if(buffDebuff.useTick)
				{
					buffDebuff.Tick();
				}
			}
			
			yield return new WaitForSeconds(1.0f);
		}
	}
}
