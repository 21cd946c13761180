/*
 * Resolves sprite names for GameResources, indexing the inspector-assigned sprites by name in
 * Awake. GetSprite tries the name, then its alias from config auxGraphics, then that alias's file
 * name, and finally loads the alias path through Resources; ChangeSprite puts the result on a
 * SpriteRenderer, adding one when the object has none.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;

public class GameResourcesTextures : MonoBehaviour
{
	[SerializeField]
	private Sprite[] sprites;
	
	private IDictionary<string, Sprite> namesToSprites = new Dictionary<string, Sprite> ();

	public SpriteRenderer ChangeSprite (GameObject _game_object, string _name)
	{
		SpriteRenderer _spriteRenderer = _game_object.GetComponent<SpriteRenderer> ();
		if (_spriteRenderer == null) {
			_spriteRenderer = _game_object.AddComponent<SpriteRenderer> ();
		}
		_spriteRenderer.sprite = GetSprite (_name);
		return _spriteRenderer;
	}
	
	public Sprite GetSprite (string _name)
	{
		string indexName = _name;
		string auxName = string.Empty; // if we need it

		if (!namesToSprites.ContainsKey(indexName)) {
			// GetSpriteAuxName throws for a name missing from auxGraphics, so such a name fails
			// here before any Resources load is attempted.
			indexName = auxName = GetSpriteAuxName(indexName);
		}
		if (!namesToSprites.ContainsKey(indexName)) {
			// Path.GetFileName drops directories, so an alias such as a/b/c is looked up as c.
			indexName = Path.GetFileName(indexName);
		}
		if (namesToSprites.ContainsKey(indexName)) {
			return namesToSprites[indexName];
		}
		
		var auxSprite = Resources.Load<Sprite>(auxName);
		
		if (auxSprite == null) {
			throw new Exception("cant find texture " + _name);
		}
		
		return auxSprite;
	}
	
	string GetSpriteAuxName(string _name){
		if (!ConfigData.Instance.data.auxGraphics.ContainsKey(_name)){
			throw new Exception("cant find in auxGraphics: " + _name);
		}
		return ConfigData.Instance.data.auxGraphics[_name];
	}

	private void Awake()
	{
		foreach (Sprite s in sprites) {
			// With duplicate sprite names the first one in the array is kept and later ones are
			// logged.
			if (namesToSprites.ContainsKey (s.name)) {
				Debug.LogError ("Conflicting sprite names: " + s.name);
				continue;
			}
			namesToSprites.Add (s.name, s);
		}
	}
}
