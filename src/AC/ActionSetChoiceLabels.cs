/*
 * Custom action whose first Run copies non-empty choice strings into the four option labels of
 * AIChat.Get.fourSelector and writes the answer flags to global booleans 23 to 26, then waits:
 * later calls return defaultPauseTime until the Constants.VarPaused global reads false.
 */
using UnityEngine.Events;
using AC;
using AILayer;
using System;

namespace AC
{
	// ActionSetChoiceLabels.cs

	[System.Serializable]
	public class ActionSetChoiceLabels : Action
	{
		public string choice1;
		public string choice2;
		public string choice3;
		public string choice4;
		public bool answer1;
		public bool answer2;
		public bool answer3;
		public bool answer4;
		public ActionSetChoiceLabels()
		{
			this.isDisplayed = true;
			category = ActionCategory.Custom;
			title = "Set Choice Labels";
			description = "Sets multiple choice labels.";
		}


		override public float Run()
		{
			if (!isRunning)
			{
				// An empty string leaves the label already on that option unchanged.
				if (choice1 != "")
				{ AIChat.Get.fourSelector.options[0].label = choice1; }
				if (choice2 != "")
				{ AIChat.Get.fourSelector.options[1].label = choice2; }
				if (choice3 != "")
				{ AIChat.Get.fourSelector.options[2].label = choice3; }
				if (choice4 != "")
				{ AIChat.Get.fourSelector.options[3].label = choice4; }
				GlobalVariables.SetBooleanValue(23, answer1, true);
				GlobalVariables.SetBooleanValue(24, answer2, true);
				GlobalVariables.SetBooleanValue(25, answer3, true);
				GlobalVariables.SetBooleanValue(26, answer4, true);
				isRunning = true;
				return defaultPauseTime;
			}
			else
			{
				// Once the paused global clears, isRunning is reset so the action can run again
				// from the start.
				if (GlobalVariables.GetBooleanValue(Constants.VarPaused, true))
				{
					return defaultPauseTime;
				}
				else
				{
					isRunning = false;
					return 0;
				}
			}
		}
	}

}
