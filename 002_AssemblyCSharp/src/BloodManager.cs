/*
 * Scene singleton that spawns blood particle effects only after Initialize(true); before that, and
 * after Initialize(false), it spawns nothing. While the component is enabled it listens for
 * NotifyUnitDied and drops a puddle under dead living units, and SpawnBloodHit lets other code
 * request a hit splash. Every effect is parented to this object.
 */
using UnityEngine;

public class BloodManager : MonoBehaviour {

	public GameObject bloodPuddlePrefab;
	public GameObject bloodPrefab;
	
	private bool _enabled;
	
	private static BloodManager _current = null;
	public static BloodManager Current
	{
		get { return _current; }
	}
	
	private void Awake()
	{
		_current = this;
	}
	
	public void Initialize(bool enable) {		
		_enabled = enable; 
	}
	
	void OnEnable() {
		Messenger<UnitBase, UnitBase>.AddListener("NotifyUnitDied", OnUnitDied);
	}

	void OnDisable() {
		Messenger<UnitBase, UnitBase>.RemoveListener("NotifyUnitDied", OnUnitDied);
	}
	
	private void OnUnitDied(UnitBase unit, UnitBase killedBy) {
		if (_enabled) {		
			// Only living units leave a puddle, which also covers the LivingUnit cast; the spawn
			// is scheduled 0.4 seconds later through this component.
			if (unit.unitTypeCategory == UnitTypeCategory.LivingUnit) {
				// Delay so it hits the ground first
				InvokeUtility.RunActionDelayed(delegate() {
					this.SpawnBloodPuddle(((LivingUnit)unit).GetFeetPosition());
					return;
				}, 0.4f, this);
			}
		}
	}
	
	private void SpawnBloodPuddle(Vector3 pos) {
		UnityEngine.ParticleSystem instance = InstantiateUtility.Instantiate<UnityEngine.ParticleSystem>(bloodPuddlePrefab, true);
		instance.transform.parent = transform;
		// Keeps the feet x and z but pins y to the ground depth.
		instance.transform.position = new Vector3(pos.x, SceneDepths.GetSceneDepth(SceneDepth.OnGround), pos.z);
		instance.transform.localRotation = Quaternion.identity;
		instance.Play();
	}
	
	public void SpawnBloodHit(Vector3 pos) {
		if (_enabled) {
			SpawnBlood(pos);
		}
	}
	
	private void SpawnBlood(Vector3 pos) {
		UnityEngine.ParticleSystem instance = InstantiateUtility.Instantiate<UnityEngine.ParticleSystem>(bloodPrefab, true);
		instance.transform.parent = transform;
		// Spawns the splash one unit above the given point.
		instance.transform.position = new Vector3(pos.x, pos.y + 1f, pos.z);
		instance.transform.localRotation = Quaternion.identity;
		instance.Play();
	}
	
	private void OnDestroy()
	{
		_current = null;
	}
}
