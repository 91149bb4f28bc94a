/*
 * Throws the object by giving its Rigidbody an instant velocity change along a given direction.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody))]
public class Throwable : MonoBehaviour {
    private Rigidbody _rigidbody;

    private float _throwImpulse = 8f;
    
    public void Throw(Vector3 aDirection) {
        // VelocityChange ignores mass, so a unit-length direction adds 8 units per second, and
        // longer vectors add proportionally more.
        _rigidbody.AddForce(aDirection * _throwImpulse, ForceMode.VelocityChange);
    }
    
    private void Start() {
        _rigidbody = GetComponent<Rigidbody>();
    }
}
