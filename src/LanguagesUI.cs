/*
 * Runs the language picker, which replaces the options screen. InstantiateScreen creates it and
 * destroys the current options screen; CloseUI rebuilds the options screen and destroys this one.
 * Awake adds one clickable item to the grid for each enabled LanguageDef, in array order.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class LanguagesUI : SingletonBehaviour<LanguagesUI> 
{
    [System.Serializable]
    public struct LanguageDef
    {
        public string title;
        public Sprite sprite;
        public Translator.Language language;
        /// <summary>
        /// Entries with enabled set to false are skipped and get no button.
        /// </summary>
        public bool enabled;
    }

    public Text titleText;
    [SerializeField] private LanguageDef[] languages;
    [SerializeField] private LanguagesItemUI itemPrefab;
    [SerializeField] private GridLayoutGroup languagesGrid;
    [SerializeField] private Button optionsButton;

    public static void InstantiateScreen()
    {
        UIManager.Instance.InstantiateOnScreensContainer("Prefabs/UI/LanguagesUI");
        Destroy(OptionsUI.Instance.gameObject);
    }

    public void CloseUI()
    {
        UIManager.Instance.InstantiateOnScreensContainer("Prefabs/UI/OptionsUI");
        Destroy(gameObject);
    }

    protected override void Awake()
    {
        base.Awake();

        titleText.text = Translator.Instance.Translate(Translator.TranslatorKeys.Language);

        foreach (var ld in languages)
        {
            if (!ld.enabled) 
            {
                continue;
            }
            var item = LanguagesItemUI.Create(this.itemPrefab.gameObject, ld.sprite, ld.title, ld.language);
            // Each item is parented to the grid after it is created, so the grid's layout arranges
            // it.
            item.transform.SetParent(this.languagesGrid.transform);
        }

        this.optionsButton.onClick.AddListener(CloseUI);
    }
}
