/*
 * Links a board cell to its spawned GameObject and cached components, so a cell can hold a token
 * before anything is instantiated.
 */
using UnityEngine;
namespace ZalteVio.FIARN{
public class Token {
	int row;
	int col;
	public Transform transform;
	public enum player:byte{one=1,two=2}
	public player ofPlayer;
	GameObject gobject;
	public Renderer renderer;
	public Collider collider;
	public Token(){

	}
	bool isNull{

		get{
			if(gobject!=null)
			{
				return true;
			}
			return false;
		}
	}
	public GameObject gameObject{
		get{
			return gobject;
		}
		// Caches the transform, renderer and collider of the assigned object.
		set{
			gobject = value;
			transform = gobject.transform;
			renderer = gobject.renderer;
			collider = gameObject.collider;

		}
	}
	
	public Vector3 position{
		get{return transform.position;}
	}
}
}
