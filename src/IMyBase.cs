/*
 * Contract of three parameterless void methods: Show, Close and ClearData.
 */
using UnityEngine;

public interface IMyBase
{
	void Show();

	void Close();

	void ClearData();
}
