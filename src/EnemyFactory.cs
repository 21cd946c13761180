/*
 * Spawns enemies by type name from the config and tracks the live ones. Create builds the object,
 * attaches an Enemy with the shared type data, adds an optional weapon and starts summoning, and
 * Enemy.OnDestroy later removes the enemy from elements. MonoBehaviourList enumerates a snapshot,
 * so enemies can be removed during HurtAll loops without breaking them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnemyFactory {

    GameObject enemiesContainer;
    public MonoBehaviourList<Enemy> elements = new MonoBehaviourList<Enemy>();

    public EnemyFactory(Transform parentObject) {
        enemiesContainer = new GameObject("Enemies");
        enemiesContainer.transform.parent = parentObject;
    }

    public Enemy CreateAtGate(string _gate_name, string _type) {
        Gate gate = Match.Instance.gateFactory.allGates[_gate_name];
        // The enemy spawns at the gate's position and takes the gate's z rotation as its start
        // angle.
        return Create(_type, gate.gameObject.transform.position, gate.transform.localRotation.eulerAngles.z);
    }

    public Enemy Create(string _type, Vector3 _position, float _angle, HordeSet _horde_set = null, int _horde_set_num = 0) {
        EnemyData data = ConfigData.Instance.data.enemyTypes[_type];

        GameObject enemyGO;
        if (data.prefabName != null) {
            enemyGO = GameResources.Instance.CreateInstanceByName(data.prefabName);
        } else {
            // enemy should no longer be created in deprecated way
            Debug.LogError("textureName no longer supported on enemy types. Enemy type '"+_type+"' texture name '"+data.textureName+"'");

            enemyGO = GameResources.Instance.InstantiateFromTexture(data.textureName);
            enemyGO.gameObject.AddComponent<PolygonCollider2D>();
        }

        enemyGO.name = "Enemy " + _type;
        enemyGO.tag = "Enemy";
        enemyGO.transform.localScale = new Vector3(data.scale, data.scale, data.scale);
        // z comes from the type's cameraDistance, and _position.z is ignored.
        enemyGO.transform.position = new Vector3(_position.x, _position.y, data.cameraDistance);
        enemyGO.transform.parent = enemiesContainer.transform;

        Enemy enemy = enemyGO.AddComponent<Enemy>();
        // data is the config's own object, shared by every enemy of this type, so realType is
        // written to all of them.
        data.realType = _type;
        enemy.data = data;
        enemy.factory = this;
        elements.Add(enemy);
        if (data.weapon != null) {
            enemy.CreateWeapon(data.weapon);
        }
        enemy.hordeSet = _horde_set;
        enemy.hordeSetNum = _horde_set_num;
        enemy.startAngle = _angle;
        // Called after the horde fields are set, so the horde counter is raised. Start has not run
        // yet, so health is not yet set.
        enemy.SummoiningStart();

        return enemy;
    }

    public void HurtAll(int _power) {
        foreach (Enemy e in elements) {
            // Power-up damage bypasses invincibility, but enemies already recovering or dying are
            // skipped by Hurt.
            e.Hurt(eHurtType.powerup, _power, false);
        }
    }

    public void HurtAllWithinDistance(int _power, Vector2 center, float distance) {
        foreach (Enemy e in elements) {
            if (Vector2.Distance(e.transform.position, center) <= distance) {
                e.Hurt(eHurtType.powerup, _power, false);
            }
        }
    }
}

/// <summary>
/// A list whose foreach loops each get an enumerator of their own over a copy, so a loop left
/// early or run inside another still sees every element.
/// </summary>
public class MonoBehaviourList<T> where T : MonoBehaviour {
    List<T> all = new List<T>();

    /// <summary>
    /// Destroy is deferred, so the OnDestroy calls to Remove arrive after the list is already
    /// empty.
    /// </summary>
    public void Clear() {
        foreach (T element in all) {
            GameObject.Destroy(element.gameObject);
        }
        all.Clear();
    }

    public void Remove(T _element) {
        all.Remove(_element);
    }

    public void Add(T _element) {
        all.Add(_element);
    }

    public int Count {
        get {
            return all.Count;
        }
    }

    public IEnumerator GetEnumerator() {
        // Enumerates a copy, so Add or Remove during a loop does not affect it.
        return all.ToArray().GetEnumerator();
    }
}
