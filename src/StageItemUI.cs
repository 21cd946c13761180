/*
 * Shows one stage entry in the stage carousel: its localized title, quote and description, and an
 * icon prefab whose Animator drives the locked, selected and deselected looks. Clicks are passed
 * to the owner through OnItemClick. Select and Deselect only animate unlocked stages.
 */
using UnityEngine;
using UnityEngine.UI;

public class StageItemUI : MonoBehaviour
{
	public string stageName
	{
		get;
		private set;
	}

	public Text stageTitle;
	public Text description;
	public Text quote;

	public Animator animator;
	public Button fullAreaButton;

	public System.Action<StageItemUI> OnItemClick;

	public GameObject imageContainer;

	public bool forceCelebration = false;

	private bool isUnlocked;

	public void Init(string stageName, StageData data)
	{
		fullAreaButton.onClick.AddListener(OnFullAreaButtonClick);

		stageTitle.text = Translator.Instance.TranslateDictionaryElement(Translator.TranslatorDictionaryKeys.StageName, stageName);
		quote.text      = Translator.Instance.TranslateDictionaryElement(Translator.TranslatorDictionaryKeys.StageQuote, stageName);
		this.stageName = stageName;

		GameObject icon = GameResources.Instance.CreateInstanceByName(data.iconPrefab);
		icon.transform.SetParent(imageContainer.transform, false);
		// The inspector animator is replaced by the icon's own Animator, which can be null.
		animator = icon.GetComponent<Animator>();

		// A stage that is not available shows "coming soon" and stays locked, because isUnlocked
		// keeps its default of false.
		if (!data.isAvailable)
		{
			description.text = Translator.Instance.Translate(Translator.TranslatorKeys.StageComingSoon);

			if (animator != null)
			{
				animator.Play("locked");
			}
		}
		else
		{
			isUnlocked = StageManager.IsStageAvailableAndUnlocked(stageName);
			if (isUnlocked)
			{
				description.text = Translator.Instance.TranslateDictionaryElement(Translator.TranslatorDictionaryKeys.StageDescription, stageName);

				if (animator != null)
				{
					animator.Play("deselected");
				}
			}
			else
			{
				if (animator != null)
				{
					animator.Play("locked");
				}

				description.text = Translator.Instance.Translate(Translator.TranslatorKeys.StageCompleteQuestToUnlock, data.minRequiredQuestNumber.ToString("n0"));
			}
		}
	}

	public void Select()
	{
		if (animator != null && isUnlocked)
		{
			// The celebration plays only on the first selection after it is requested, and later
			// selections play "selected".
			if (forceCelebration)
			{
				animator.Play("unlocked");
				forceCelebration = false;
			}
			else
			{
				animator.Play("selected");
			}
		}
	}

	public void Deselect()
	{
		if (animator != null && isUnlocked)
		{
			animator.Play("deselected");
		}
	}

	private void OnFullAreaButtonClick()
	{
		if (OnItemClick != null)
		{
			OnItemClick(this);
		}
	}
}
