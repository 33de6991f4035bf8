/*
 * Shows the item cost of one build option as rows of icon, name and have/need counts checked
 * against the player's inventory. ShowBuild fills one row per cost entry, turns off the rest and
 * records in costIsSatisfied whether every shown amount is met. EmptyBuild clears the rows but
 * leaves the container visible, while HideBuild hides the container.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuildTreeManager : MonoBehaviour 
{
	[System.Serializable]
	public class Item
	{		
		public Image icon;
		public Text textName;
		public Text textAmount;

		public void Activate(Sprite iconSprite, string name, int currentAmount, int requiredAmount)
		{
			active = true;
			
			textAmount.enabled = true;
			icon.sprite = iconSprite;
			textName.text = name;
			textName.color = Color.white;
			textAmount.text = currentAmount.ToString() + "/" + requiredAmount.ToString();
			// Reads as current/required, e.g. 3/5, in the invalid color until the current amount
			// reaches the required one.
			textAmount.color = (currentAmount >= requiredAmount) ? FXManager.Me.validColor : FXManager.Me.invalidColor;
		}
		
		public void Deactivate()
		{
			active = false;
		}
		
		/// <summary>
		/// Write-only switch that turns the row's icon, name and amount on or off together.
		/// </summary>
		public bool active
		{
			set
			{
				icon.enabled = value;	
				textName.enabled = value; 
				textAmount.enabled = value;
			}
		}
	}

    public GameObject container;
    public Image[] selectionImages;
    public Text buildObjectName;
    public Item[] items;
	public bool emptyOnEnable = false;
    
    public bool costIsSatisfied
    {
        get; set;
    }

    void OnEnable()
    {
        if (emptyOnEnable)
        {
            EmptyBuild();
        }
    }

    public void ShowBuild(BuildOption buildOption)
    {
        // A missing option or an empty cost hides the whole container instead of showing empty
        // rows, and leaves costIsSatisfied unchanged.
        if(buildOption == null || buildOption.build == null || buildOption.build.Length <= 0)
        {
            HideBuild();
			return;
        }
        
        container.SetActive(true);
    
        if(buildObjectName != null)
        {
            buildObjectName.text = buildOption.name;
        }

        int[] report = PlayerInventory.Me.GetBuildReport(buildOption.build);

        costIsSatisfied = true;

        for(int i = 0; i < items.Length; ++i)
        {
            // Rows past the cost length and empty cost entries are turned off; cost entries past
            // the number of rows are neither shown nor checked.
            if(i >= buildOption.build.Length || buildOption.build[i].isEmpty)
            {
                    items[i].Deactivate();
                    continue;
            }

            if (report[i] < buildOption.build[i].amount)
            {
                costIsSatisfied = false;
            }

            // global:: is needed because Item inside this class names the nested row type, not the
            // item type that has GetIcon.
            items[i].Activate(global::Item.GetIcon(buildOption.build[i].type), ItemInterface.GetDisplayName(buildOption.build[i].type), report[i], buildOption.build[i].amount);
        }
    }

    public void EmptyBuild()
    {
        if (buildObjectName != null)
        {
            buildObjectName.text = string.Empty;
        }
        
        for(int i = 0; i < items.Length; ++i)
        {
             items[i].Deactivate();
        }
    }

    public void HideBuild()
    {
        container.SetActive(false);
    }

	public void Highlight(Color color)
	{
        foreach (Image image in selectionImages)
        {
            image.color = color;
        }
	}
}
