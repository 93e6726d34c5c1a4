/*
 * Window logic for the memory-locked popup; its lifecycle overrides only call the base versions.
 * The Configurator property takes the current popup's view configurator, casts it to
 * MemoryLockedViewConfigurator and caches it.
 */
using ElmeNex.Core.Utils;
using ObnoNex.UI.PopUps;
using UnityEngine;

namespace ObnoNex.UI.Windows
{
	public class MemoryLockedWindowLogic : RenneZoWindowLogic
	{
		private MemoryLockedViewConfigurator configurator;

		private MemoryLockedViewConfigurator Configurator
		{
			get
			{
				if (configurator == null)
				{
					// The cast gives null if the current popup has another configurator type, and
					// a null result is looked up again on the next access.
					configurator = (Singleton<WindowManager>.Instance.CurrentPopup.WindowViewConfigurator as MemoryLockedViewConfigurator);
				}
				return configurator;
			}
		}

		protected override void WindowPreShow(Window window, bool forward)
		{
			base.WindowPreShow(window, forward);
		}

		protected override void WindowShown(Window window)
		{
			base.WindowShown(window);
		}

		protected override void WindowPreHide(Window window, bool forward)
		{
			base.WindowPreHide(window, forward);
		}
	}
}
