/*
 * One entry in the language grid. Create instantiates the prefab, sets its icon, label and
 * language, and wires the click. A click sets the translator's language and closes the language
 * screen, which brings the options screen back.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class LanguagesItemUI : MonoBehaviour
{
    [SerializeField] private Image icon;
    [SerializeField] private Text label;
    [SerializeField] private Button button;

    private Translator.Language language;

    public static LanguagesItemUI Create(GameObject prefab, Sprite sprite, string name, Translator.Language language)
    {
        var go = Instantiate(prefab);
        var instance = go.GetComponent<LanguagesItemUI>();
        instance.icon.sprite = sprite;
        instance.label.text = name;
        instance.language = language;
        instance.button.onClick.AddListener(instance.LanguageClicked);
        return instance;
    }

    private void LanguageClicked()
    {
        Translator.Instance.language = this.language;
        LanguagesUI.Instance.CloseUI();
    }
}
