/*
 * Rotating arena gates built from config data. GateFactory creates one game object per GateData
 * under a Gates container, optionally with a sprite from GameResources, places it at z = 1 with
 * the given scale and angle, and records it by name; ClearAll destroys them all. Each Gate then
 * adds angleSpeed degrees to its angle every frame.
 */
using UnityEngine;
using System.Collections.Generic;

public class GateData {
	public string graphic;
	public Vector2 initPosition;
	public float initAngle;
	public float angleSpeed;
	public float scale;
}

public class Gate : MonoBehaviour {
	
	public GateData data;

	public float angle;
	
	void Update () {
		// The speed is applied per frame, not per second, so the actual rate depends on frame
		// rate: 2 at 60 fps is 120 degrees per second.
		angle += data.angleSpeed;
		transform.rotation = Quaternion.Euler(0, 0, angle);
	}
	
	public void DestroyGameObject(){
		Destroy(gameObject);
	}
}

public class GateFactory{
	
	private GameObject gatesContainer;
	public Dictionary<string, Gate> allGates = new Dictionary<string, Gate>();
	
	
	public GateFactory(Transform parentObject){
		gatesContainer = new GameObject("Gates");
		gatesContainer.transform.parent = parentObject;
	}
	
	public void ClearAll(){
		foreach(KeyValuePair<string, Gate> dataPair in allGates){
			dataPair.Value.DestroyGameObject();
		}
		allGates.Clear();
	}
	
	/// <summary>
	/// Reusing a name replaces the dictionary entry, but the earlier gate object stays in the scene
	/// untracked, so ClearAll does not destroy it.
	/// </summary>
	public Gate CreateGate(string _name, GateData _data){
		GameObject gOut;
		// A null graphic gives an empty object with no renderer.
		if (_data.graphic == null) {
			gOut = new GameObject();
		} else {
			gOut = GameResources.Instance.InstantiateFromTexture (_data.graphic);
		}

		Gate g = gOut.AddComponent<Gate>();

		gOut.transform.localScale = new Vector3(_data.scale,_data.scale,1);
		gOut.transform.position = new Vector3(_data.initPosition.x,_data.initPosition.y,1);
		g.angle = _data.initAngle;
		
		gOut.transform.rotation = Quaternion.Euler(0, 0, g.angle);
		
		// set parent
		gOut.transform.parent = gatesContainer.transform;
		
		// set data
		g.data = _data;
		gOut.name = "Gate " + _name;
		// set dictionary
		allGates[_name] = g;
		
		return g;
	}
	
	public void CreateAll(Dictionary<string, GateData> _all){
		foreach(KeyValuePair<string, GateData> dataPair in _all){
			CreateGate(dataPair.Key, dataPair.Value);
		}
	}
}
