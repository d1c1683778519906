/*
 * Base behaviour that caches its transform and rigidbody in Initialize and offers shortcuts over
 * them for position, parenting, forces in the XY plane and delayed calls with an argument. Every
 * helper reads the cached fields, so they work only once Awake or Initialize has run.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ExtMonoBehaviour : MonoBehaviour 
{
	private Transform _transform;
	private Rigidbody _rigidbody;
	
	public void Awake() 
	{
		Initialize();
	}
	
	/// <summary>
	/// Can be called repeatedly, since each field is looked up only while still null; the rigidbody
	/// stays null on objects without one.
	/// </summary>
	public void Initialize()
	{
		if( _rigidbody == null )
		{
			_rigidbody = GetComponent<Rigidbody>();
		}
		
		if( _transform == null )
		{
			_transform = transform;
		}
	}

	/// <summary>
	/// Hides the inherited rigidbody member and always returns null; the cached body is reached
	/// through GetRigidbody.
	/// </summary>
	public new Transform rigidbody 
	{
        get {
            return null;
		}
	}
	
	/// <summary>
	/// The new object sits at the scene root under the given name, and the added component is
	/// returned.
	/// </summary>
	public T CreateOnEmptyGameObject<T> ( string name ) where T : ExtMonoBehaviour
	{
		GameObject obj   = new GameObject();
        obj.name = name;
		
		return obj.AddComponent<T>();
	}
	
	public Rigidbody GetRigidbody()
    {
        return _rigidbody;
    }
	
	/// <summary>
	/// Torque acts only about the z axis, as for objects turning in the XY plane.
	/// </summary>
	public void AddTorque ( float z, ForceMode mode )
    {
        _rigidbody.AddTorque( 0, 0, z, mode );
    }
	
	/// <summary>
	/// The force has no z part, keeping motion in the XY plane.
	/// </summary>
	public void AddForce ( float x, float y, ForceMode mode )
    {
        _rigidbody.AddForce( x, y, 0, mode );
    }
	
	public void AddChildGameObject( GameObject child)
    {
        child.transform.parent = _transform;
    }
	
	/// <summary>
	/// Looks on the direct parent only; throws when there is no parent and returns null when the
	/// parent lacks the component.
	/// </summary>
	public T GetParent<T>() where T : Component
    {
        return _transform.parent.GetComponent<T>();
    }
	
	/// <summary>
	/// Moves under the given behaviour's cached transform, or to the scene root when it is null.
	/// </summary>
	public void Unparent( ExtMonoBehaviour newParent )
	{
		if(newParent != null)
			_transform.parent = newParent.GetTransform();
		else
			_transform.parent = null;
	}
	
	public void Unparent()
	{
		_transform.parent = null;
	}
	
	/// <summary>
	/// Passing null has the same effect as Unparent().
	/// </summary>
	public void SetParent( Transform newParent )
	{
		if(newParent != null)
			_transform.parent = newParent;
		else
			_transform.parent = null;
	}
	
	public void SetName(string name)
    {
        this.gameObject.name = name;
    }
	
	public Vector3 GetPosition()
    {
        return _transform.position;
    }
	
	public Quaternion GetRotation()
    {
        return _transform.rotation;
    }
	
	public Vector3 GetLocalScale()
    {
        return _transform.localScale;
    }

    /// <summary>
    /// Vector3 is a struct, so each single-axis setter builds a whole new vector and keeps the
    /// other two axes.
    /// </summary>
    public void SetPositionZ(float positionZ)
    {
        _transform.position = new Vector3(_transform.position.x, _transform.position.y, positionZ);
    }

    public void SetPositionY(float positionY)
    {
        _transform.position = new Vector3(_transform.position.x, positionY, _transform.position.z);
    }

    public void SetPositionX(float positionX)
    {
        _transform.position = new Vector3(positionX, _transform.position.y, _transform.position.z);
    }

    public void SetPosition(float positionX, float positionY)
    {
        _transform.position = new Vector3(positionX, positionY, _transform.position.z);
    }
	
    public void SetPosition(float positionX, float positionY, float positionZ)
    {
        _transform.position = new Vector3(positionX, positionY, positionZ);
    }
	
	public void SetLocalPosition(float positionX, float positionY, float positionZ)
    {
        _transform.localPosition = new Vector3(positionX, positionY, positionZ);
    }

    public void SetLocalPosition(float positionX, float positionY)
    {
        _transform.localPosition = new Vector3(positionX, positionY, _transform.localPosition.z);
    }
	
    public void SetPosition(Vector3 position)
    {
        _transform.position = position;
    }
	
	/// <summary>
	/// Turns about the local z axis by the angle, in degrees.
	/// </summary>
	public void Rotate( float angle )
	{
		_transform.Rotate( 0, 0, angle );
	}

    public void SetLocalPosition(Vector3 position)
    {
        _transform.localPosition = position;
    }

    public Vector3 GetLocalPosition()
    {
        return _transform.localPosition;
    }

    public float GetLocalPositionX()
    {
        return _transform.localPosition.x;
    }

    public float GetLocalPositionY()
    {
        return _transform.localPosition.y;
    }

    public float GetLocalPositionZ()
    {
        return _transform.localPosition.z;
    }
	
	public float GetPositionX()
    {
        return _transform.position.x;
    }

    public float GetPositionY()
    {
        return _transform.position.y;
    }

    public float GetPositionZ()
    {
        return _transform.position.z;
    }
	
	public Transform GetTransform()
	{
		return _transform;
	}
	
	/// <summary>
	/// Translate uses local axes here, so after a 90° turn about z, MoveX(1) moves one unit along
	/// world y.
	/// </summary>
	public void MoveX(float amount)
    {
        _transform.Translate(amount, 0, 0);
    }
	
	public void MoveZ(float amount)
    {
        _transform.Translate(0, 0, amount);
    }
	
	public void MoveY(float amount)
    {
        _transform.Translate(0, amount, 0);
    }
	
	public void MoveXY(float amountX, float amountY)
    {
        _transform.Translate(amountX, amountY, 0);
    }


    public delegate void ObjectDelegate(System.Object arg);

    /// <summary>
    /// Waits the delay in scaled game seconds, then passes the stored argument to the delegate.
    /// </summary>
    private IEnumerator ObjInvoke( ObjInvokeInfo invokeInfo )
    {
        yield return new WaitForSeconds( invokeInfo.delay );
        invokeInfo.invokeDelegate(invokeInfo.arg);
    }

    public struct ObjInvokeInfo
    {
        public float delay;
        public System.Object arg;
        public ObjectDelegate invokeDelegate;
    }
    public void InvokeWithObject(ObjectDelegate objDelegate, float delay, System.Object arg)
    {
        ObjInvokeInfo invokeInfo = new ObjInvokeInfo();
        invokeInfo.arg = arg;
        invokeInfo.delay = delay;
        invokeInfo.invokeDelegate = objDelegate;
        
        // Started by name so it can take the struct as its single argument;
        // StopCoroutine("ObjInvoke") or StopAllCoroutines cancels it.
        StartCoroutine("ObjInvoke", invokeInfo);
    }
    
    /// <summary>
    /// Cancels Invoke-style calls and stops every coroutine on this behaviour, including pending
    /// InvokeWithObject calls.
    /// </summary>
    public void CancellAllInvokes()
    {
        CancelInvoke();
        StopAllCoroutines();
    }
}
