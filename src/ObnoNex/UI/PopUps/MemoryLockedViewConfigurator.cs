/*
 * View configurator with no members of its own; all of its behaviour comes from
 * WindowViewConfigurator.
 */
using ObnoNex.AppManager;
using UnityEngine;

namespace ObnoNex.UI.PopUps
{
	public class MemoryLockedViewConfigurator : WindowViewConfigurator
	{
	}
}
