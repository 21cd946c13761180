/*
 * Labels a customize-category button with its translated category name and, when a callback is
 * given, passes that category to it on click.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ItemCategoryButtonUI : MonoBehaviour 
{
    public Text categoryName;
    public Button button;

    private CustomizeItemCategory category;

    public void Init(CustomizeItemCategory category, Action<CustomizeItemCategory> callback)
    {
        this.category = category;

        categoryName.text = Translator.Instance.TranslateDictionaryElement(Translator.TranslatorDictionaryKeys.ItemCategory, category.ToString());

        if (callback != null)
        {
            // The lambda reads the field, not the parameter, so it reports the category stored by
            // Init.
            button.onClick.AddListener(() => callback(this.category));
        }
    }
}
