/*
 * Spins a PackedSprite on the same object every physics step while it is not hidden, and lets
 * callers hide or show it.
 */
using UnityEngine;

public class RotateSprite : MonoBehaviour
{
    public bool startHidden = true;

    public Vector3 rotationSpeed;
    PackedSprite _sprite;
    bool _hidden = true;
    Transform _spriteTransform;

    void Awake()
    {

        if (startHidden)
        {
            _hidden = true;
        }
        else
        {
            _hidden = false;
        }

        // Without a PackedSprite the transform stays null, so no rotation happens.
        _sprite = gameObject.GetComponent<PackedSprite>();

        if (_sprite != null)
        {
            _spriteTransform = _sprite.transform;
            Hide(_hidden);
        }
    }

    public void Hide(bool hide)
    {
        _hidden = hide;
        _sprite.Hide(_hidden);
    }

    void FixedUpdate()
    {
        if (_spriteTransform != null && !_hidden)
        {
            // Inside FixedUpdate, Time.deltaTime returns the fixed step, so rotationSpeed is in
            // degrees per second.
            _spriteTransform.Rotate(Time.deltaTime * rotationSpeed);

        }
    }
}
