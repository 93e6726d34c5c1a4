/*
 * Plain holder for a 2D vector's x and y as public floats, convertible from a Unity vector.
 */
namespace ObnoNex.Utils
{
public class Vector2SerializeData
{
	public float x;
	public float y;

	public Vector2SerializeData()
	{
	}

	public Vector2SerializeData( float _x, float _y ) {
		x = _x;
		y = _y;
	}

	public Vector2SerializeData( UnityEngine.Vector2 _vector ) : this( _vector.x , _vector.y ) {}

	public UnityEngine.Vector3 ToVector2() {
		return new UnityEngine.Vector2( x , y );
	}
}
}
