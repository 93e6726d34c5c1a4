/*
 * Unity component whose constructor and InitComponent both have empty bodies.
 */
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using UnityEngine;

public class BackButtonController : MonoBehaviour
{
	public BackButtonController()
	{
	}

	public void InitComponent()
	{
	}
}
