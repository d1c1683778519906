using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Dragon : MonoBehaviour
{
    public Transform dragonSprite;
    public Transform startPoint; //Where the dragon starts
    public Transform controlPoint; //Where the dragon curves towards, control point for the bezier curve
    public Transform endPoint; //Where the dragon ends
    public float travelTime = 3f; //How long time in seconds the dragon uses to complete the path
    public float xRandomForStartEndPoints; //How much we randomize the x-value of the start and the end point of the dragon run [-x, x]
    public Vector3 randomForControlPoint; //How much we randomize the control point in x and z value
    public GameObject explosionPrefab; //The explosions the dragon leaves behind
    public bool flyWithoutCurve;

    //Original data of the positions, stored so that we can randomize again between start and end point
    private Vector3 _originalStartPoint;
    private Vector3 _originalControlPoint;
    private Vector3 _originalEndPoint;

    private Vector3 _runStartPoint;
    private Vector3 _runControlPoint;
    private Vector3 _runEndPoint;


    private int _explosionsPerRun = 5; //How many times the dragon will leave an explosion behind during its run.
    private float _explosionRadius = 1.5f; //Where the explosions has an affect [0, x] from original pos of the explosions
    private float _explosionMinDamage = 20f; 
    private float _explosionMaxDamage = 40f; //How much the explosion can differ in damage to targeted units

    private float _minDelayBetweenDragon = 90f; //Used to determine a random time before the dragon starts the next run
    private float _maxDelayBetweenDragon = 400f;

    private float _shakeTime;

    private List<GameObject> _explosions = new List<GameObject>();
    private Vector3[] _pts;
    private CameraShaker _cameraShaker;
    private List<LivingUnit> _targetedUnits = new List<LivingUnit>();

    private bool _initialized;
    private bool _dragonIsRunning;
    private float _groundYValue;

    /// <summary>
    /// Repeat calls keep the original anchor points but reload the level tuning, and always stop
    /// any current run.
    /// </summary>
    public void Initialize(CameraShaker cameraShaker, float groundYValue, LevelSetting levelSettings)
    {
        if (!_initialized)
        {
            // The warning shake lasts as long as the warning sound.
            _shakeTime = SoundManager.Current.GetSoundLength(GameSounds.DragonWarning);
            InitializePoints();

            _initialized = true;    
        }


        _explosionsPerRun = levelSettings.dragonExplosionsPerRun;
        _explosionRadius = levelSettings.dragonExplosionRadius;
        _explosionMinDamage = levelSettings.dragonExplosionMinDamage;
        _explosionMaxDamage = levelSettings.dragonExplosionMaxDamage;
        _minDelayBetweenDragon = levelSettings.dragonMinDelayBetweenDragon;
        _maxDelayBetweenDragon = levelSettings.dragonMaxDelayBetweenDragon;

        _cameraShaker = cameraShaker;
        _groundYValue = groundYValue;

        StopDragon();
    }

    private void InitializePoints()
    {
        // The anchors are taken only once, because CalculatePositions later moves these
        // transforms.
        _originalStartPoint = startPoint.position;
        _originalControlPoint = controlPoint.position;
        _originalEndPoint = endPoint.position;

        _pts = new Vector3[3];
    }

    private void CalculatePositions()
    {
        // Modified position so that the run is random in x and z values
        _pts[0] = new Vector3(_originalStartPoint.x + UnityEngine.Random.Range(-xRandomForStartEndPoints, xRandomForStartEndPoints), _originalStartPoint.y, _originalStartPoint.z);                                                                      
        // The control point is jittered in both x and z, while start and end move only in x.
        _pts[1] = new Vector3(_originalControlPoint.x + UnityEngine.Random.Range(-randomForControlPoint.x, randomForControlPoint.x), _originalControlPoint.y, _originalControlPoint.z + UnityEngine.Random.Range(-randomForControlPoint.z, randomForControlPoint.z));
        _pts[2] = new Vector3(_originalEndPoint.x + UnityEngine.Random.Range(-xRandomForStartEndPoints, xRandomForStartEndPoints), _originalEndPoint.y, _originalEndPoint.z);
        
        if (flyWithoutCurve)
        {
            var startEndHalfPoint = (_pts[0] + _pts[2])/2f; //Point between start and end point
            // Sets z to world zero rather than to the average of the start and end z values.
            startEndHalfPoint.z = 0f; //Make sure that the z-value is directly between start point and end point, cuz we are only fluctuating in x-direction before
            _pts[1] = startEndHalfPoint; //dragon should fly straight from start point to end point without any curve
        }

        // Half of all runs are reversed so the dragon can come from either side.
        var go = UnityEngine.Random.Range(0, 2);
        if (go == 0)
        {
            var pointReference = _pts[0];
            _pts[0] = _pts[2];
            _pts[2] = pointReference;
        }

        startPoint.position = _pts[0];
        controlPoint.position = _pts[1];
        endPoint.position = _pts[2];
    }

    public void StartDragon()
    {
        if (!_dragonIsRunning)
        {
            _dragonIsRunning = true;
            StartCoroutine(RunDragonCR());
        }
    }

    public void StopDragon()
    {
        _dragonIsRunning = false;
        _cameraShaker.StopAndResetInstantly();
        StopAllCoroutines();
        dragonSprite.position = endPoint.position;
    }
 

    private IEnumerator RunDragonCR()
    {
        while (true)
        {
            // The wait comes first, so a run never starts as soon as StartDragon is called.
            yield return new WaitForSeconds(UnityEngine.Random.Range(_minDelayBetweenDragon, _maxDelayBetweenDragon));
            CalculatePositions();
            yield return StartCoroutine(MoveDragonCR());
        }
    }
    
    private IEnumerator MoveDragonCR() //Moves the dragon along bezier curve, an animation of the positions basically
    {
        dragonSprite.position = _pts[0];
        SoundManager.Current.Play(GameSounds.DragonWarning);
        _cameraShaker.ShakeIt();

        yield return new WaitForSeconds(_shakeTime);

        float t = 0f;
        float totalTime = 0f;
        // With a travel time of 3 s and 5 explosions, one explosion every 0.6 s. A zero count
        // would divide by zero.
        float explodeEvery = travelTime/_explosionsPerRun;
        int explosionsDone = 0;
        
        Vector3 _orgScale = dragonSprite.localScale;
        float scaleDiff = 0.3f;

        SoundManager.Current.Play(GameSounds.DragonScream);


        _targetedUnits.Clear();

        while (t <= 1)
        {
            
            
            dragonSprite.position = Spline.InterpConstantSpeed(_pts, t, EasingType.Linear);
            dragonSprite.LookAt(endPoint.position);

            float scaleVal = scaleDiff * t;
            // The sprite shrinks in x and z by up to 0.3 over the flight; y is left unchanged.
            dragonSprite.localScale = new Vector3(_orgScale.x - scaleVal, _orgScale.y, _orgScale.z - scaleVal);

            //Dragon should explode multiple times during its run. To calculate the time we spread out to explode, its deltaTime
            if (totalTime > (explodeEvery * explosionsDone))
            {
                explosionsDone++;
                ExplodeAndApplyDamage(dragonSprite.transform.position);
            }
           
            totalTime += Time.deltaTime;
            // t is elapsed time as a fraction of travelTime; the loop ends once it passes 1.
            t = totalTime/travelTime;
            yield return new WaitForEndOfFrame();
        }

        // Each unit hit appears once in this list, however many explosions struck it.
        GameAchievementsManager.Current.DragonDamagedUnits(_targetedUnits);
        _targetedUnits.Clear();


        dragonSprite.localScale = _orgScale; //Setting back to original scale for next run

        //Destroy all explosions
        foreach (var go in _explosions)
        {
            InstantiateUtility.Destroy(go);
        }
        _explosions.Clear();

        if (_cameraShaker != null)
        {
            _cameraShaker.StopAndResetInstantly();
        }
    }

    private void ExplodeAndApplyDamage(Vector3 position)
    {
        var explosion = InstantiateUtility.Instantiate<Explosion>(explosionPrefab, true);
        // Explodes at ground height below the dragon, not at its flight height.
        Vector3 explodePos = new Vector3(position.x, _groundYValue, position.z);
        explosion.Explode(explodePos, 1.5f); //Explosions at the dragon sprite position, but a little lower since the explosion is translated upp with offset in _particlesTransform
        
        Collider[] colliders = Physics.OverlapSphere(explodePos, _explosionRadius, PhysicLayerMask.Units); //Hit every unit close to explosion center

        foreach (var c in colliders)
        {
            var livingUnit = c.GetComponent<UnitReference>().LivingUnit;
            if (livingUnit != null)
            {
                // The zero range for base damage and zero crit chance give pure piercing damage
                // between the min and max, with no crit. The modifier is unused.
                DamageInfo info = DamageUtility.GenerateAttackDamage(0, 0, _explosionMinDamage, _explosionMaxDamage, 0, 1);

                // A null source means the damage is credited to no unit.
                livingUnit.Damage(info.baseDamage, info.piercingDamage, info.critt, null, null);

                if (!_targetedUnits.Contains(livingUnit))
                {
                    _targetedUnits.Add(livingUnit);
                }

            }
        }
    }
    
    private void OnDestroy()
    {
        StopAllCoroutines();
    }
}
