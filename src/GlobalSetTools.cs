/*
 * Sends the time the logged-in account spent on a course unit to the server as named string
 * fields, with an empty completion callback. Get holds the most recently awakened instance.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

public class GlobalSetTools : MonoBehaviour
{
	public static GlobalSetTools Get;

	private void Awake()
	{
		Get = this;
	}

	public void SetTime(int moduleId, string courseId, int unit, int spendTime)
	{
		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		dictionary["account"] = Data.loginData.data.account;
		dictionary["moduleId"] = moduleId.ToString();
		dictionary["courseId"] = courseId;
		dictionary["unit"] = unit.ToString();
		dictionary["spendTime"] = spendTime.ToString();
		StartCoroutine(WebTools.SendData(Constants.SetBookTimeUrl, dictionary, delegate
		{
		}));
	}
}
