/*
 * Config values for a shadow: a texture name plus a 2D scale and offset.
 */
using UnityEngine;

public class ShadowData
{
	public string textureName;
	public Vector2 scale;
	public Vector2 offset;
}
