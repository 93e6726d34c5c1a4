/*
 * Stores a 3D vector as public float fields x, y and z, convertible from a Unity Vector3 and back
 * through ToVector3.
 */
namespace ObnoNex.Utils
{
public class Vector3SerializeData
{
	public float x;
	public float y;
	public float z;
	public Vector3SerializeData()
	{
	}

	public Vector3SerializeData( float _x, float _y, float _z ) {
		x = _x;
		y = _y;
		z = _z;
	}

	public Vector3SerializeData( UnityEngine.Vector3 _vector ) : this( _vector.x , _vector.y , _vector.z ) {}

	public UnityEngine.Vector3 ToVector3() {
		return new UnityEngine.Vector3( x , y , z );
	}
}
}
