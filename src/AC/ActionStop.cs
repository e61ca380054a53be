/*
 * Custom action that writes its stop flag to the Constants.VarStop global on first Run, then keeps
 * returning defaultPauseTime until that global reads false, resetting isRunning before it returns
 * zero.
 */
using UnityEngine.Events;
using AC;
using AILayer;
using System;

namespace AC
{
	// ActionStop.cs

	[System.Serializable]
	public class ActionStop : Action
	{
		public bool stop;
		public ActionStop()
		{
			this.isDisplayed = true;
			category = ActionCategory.Custom;
			title = "Stops flow";
			description = "Stops actionlist until stop is cancelled.";
		}


		override public float Run()
		{
			if (!isRunning)
			{
				// With stop set false, the next Run reads false and finishes at once.
				GlobalVariables.SetBooleanValue(Constants.VarStop, stop, true);
				isRunning = true;

				return defaultPauseTime;
			}
			else
			{
				if (GlobalVariables.GetBooleanValue(Constants.VarStop, true))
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
