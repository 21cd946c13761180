/*
 * Shows a prompt with two buttons; a caller creates it with InstantiateScreen and then sets its
 * text and callbacks with Init.
 */
using UnityEngine;
using UnityEngine.UI;

public class MultipleChoiceUI : SingletonBehaviour<MultipleChoiceUI> 
{
    public Text descriptionText;

    public Button option1Button;
    public Text option1ButtonText;
    public Button option2Button;
    public Text option2ButtonText;

    public static MultipleChoiceUI InstantiateScreen()
    {
        return UIManager.Instance.InstantiateOnScreensContainer("Prefabs/UI/MultipleChoiceUI").GetComponent<MultipleChoiceUI>();
    }

    public void Init(
        string description,
        string option1, UnityEngine.Events.UnityAction callback1,
        string option2, UnityEngine.Events.UnityAction callback2)
    {
        descriptionText.text = description;

        // Clearing listeners first means calling Init again replaces the callbacks instead of
        // stacking them.
        option1Button.onClick.RemoveAllListeners();
        option1Button.onClick.AddListener(callback1);
        option1ButtonText.text = option1;

        option2Button.onClick.RemoveAllListeners();
        option2Button.onClick.AddListener(callback2);
        option2ButtonText.text = option2;
    }
}
