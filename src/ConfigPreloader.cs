/*
 * Loads every config file into ConfigData through DarkConfig. Load points DarkConfig at the index
 * file and starts preloading. When preloading finishes, DarkConfigPreloadDone registers a load for
 * each file. The general file replaces ConfigData.Instance.data with a fresh object, and each
 * later file reifies into fields of that object. The optional callback runs after all loads are
 * registered.
 */
using UnityEngine;
using System;
using DarkConfig;
using System.Collections.Generic;
using System.Collections;

public class ConfigPreloader {
    private System.Action callback;

    public ConfigPreloader() {}

    // Public Methods

    public IEnumerator Load(Action _callback = null) {
        LoadAll(_callback);
		yield break;
    }

    // Private Methods

    private void LoadAll(Action _callback) {
        // This applies to every later Reify call, so it is set before any document is loaded.
        DarkConfig.ConfigReifier.DefaultOptions = (ConfigOptions)6;

        this.callback = _callback;

        Config.FileManager.IndexFile = "Configs/index.bytes";
        // Preload reports completion by calling DarkConfigPreloadDone, where the individual file
        // loads are registered.
        Config.Preload(this.DarkConfigPreloadDone);
    }

    private void DarkConfigPreloadDone() {
        // This is registered first because ProcessDoc swaps in a new ConfigDataVariant. Fields
        // reified before that swap would be discarded along with the old object.
        Config.Load("Configs/general.bytes", (DocNode doc) => {
            this.ProcessDoc(doc);
            return false;
        });

        Config.Load("Configs/horde_types.bytes", (DocNode doc) => {
            ConfigReifier.Reify(ref ConfigData.Instance.data.hordeTypes, doc);
            return false;
        });
        
        Config.Load("Configs/hordes.bytes", (DocNode doc) => {
            ConfigReifier.Reify(ref ConfigData.Instance.data.hordes, doc);
            return false;
        });
        
        Config.Load("Configs/enemy_types.bytes", (DocNode doc) => {
            ConfigReifier.Reify(ref ConfigData.Instance.data.enemyTypes, doc);
            return false;
        });
        
        Config.Load("Configs/bullet_types.bytes", (DocNode doc) => {
            ConfigReifier.Reify(ref ConfigData.Instance.data.bulletTypes, doc);
            return false;
        });
        
        Config.Load("Configs/characters.bytes", (DocNode doc) => {
            // The whole document is reified onto data first, and then each characters entry is
            // rebuilt. The shared playerData values are applied, the entry's own values override
            // them, and the dictionary key is stored on the object, so a character only needs to
            // list what differs.
            ConfigReifier.Reify(ref ConfigData.Instance.data, doc);

            foreach (KeyValuePair<string, DocNode> entry in doc["characters"].Pairs) {
                PlayerData cData = new PlayerData();
                ConfigReifier.Reify(ref cData, doc["playerData"]);
                ConfigReifier.Reify(ref cData, entry.Value);
                cData.key = entry.Key;
                ConfigData.Instance.data.characters[entry.Key] = cData;
            }
            return false;
        });
        
        Config.Load("Configs/loot_types.bytes", (DocNode doc) => {
            ConfigReifier.Reify(ref ConfigData.Instance.data.lootTypes, doc);
            return false;
        });

        Config.Load("Configs/horde_loot_types.bytes", (DocNode doc) => {
            ConfigReifier.Reify(ref ConfigData.Instance.data.hordeLootTypes, doc);
            return false;
        });

        Config.Load("Configs/powerup_types.bytes", (DocNode doc) => {
            ConfigReifier.Reify(ref ConfigData.Instance.data.powerUpTypes, doc);
            return false;
        });
        
        Config.Load("Configs/stages.bytes", (DocNode doc) => {
            ConfigReifier.Reify(ref ConfigData.Instance.data.stages, doc);
            return false;
        });

        Config.Load("Configs/attack_waves.bytes", (DocNode doc) => {
            ConfigReifier.Reify(ref ConfigData.Instance.data.attackWaves, doc);
            return false;
        });

        Config.Load("Configs/customization.bytes", (DocNode doc) => {
            ConfigReifier.Reify(ref ConfigData.Instance.data.customization, doc);
            return false;
        });

        Config.Load("Configs/quests.bytes", (DocNode doc) => {
            // This reifies into the whole ConfigDataVariant, so the file's top-level keys are
            // matched against its fields rather than filling a single dictionary.
            ConfigReifier.Reify(ref ConfigData.Instance.data, doc);
            return false;
        });


        Config.Load("Configs/arenas.bytes", (DocNode doc) => {
            ConfigReifier.Reify(ref ConfigData.Instance.data.arenas, doc);
            return false;
        });

        // The callback runs once every Load has been registered. It is skipped when Load was given
        // no callback.
        if (this.callback != null) {
            this.callback();
        }
    }

    private void ProcessDoc(DocNode _doc) {
        ConfigData cData = ConfigData.Instance;
        ConfigDataVariant data = new ConfigDataVariant();
        ConfigReifier.Reify(ref data, _doc);
        cData.data = data;
    }
}
