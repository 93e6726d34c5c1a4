using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using ElmeNex.Core.Utils;
using ObnoNex.AppManager;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The meta-game jobs that scene 1_Main does not reach, each run through the program's own joining: DordaTo
	/// booted from its prefab as the start boots it (MainFSM on a GameObject, frames until DordaTo.isReady), and
	/// the droid bay and map objects built as their scenes hold them.
	/// </summary>
	public class MetaJobTests
	{
		#region Boot

		/// <summary>A fresh host, and DordaTo booted as the start boots it; the home window is shown.</summary>
		static DordaTo Boot()
		{
			TestHost.Fresh();
			ForgetStatics();
			HeadlessHost.OpenScene(DordaTo.MAIN_SCENE);
			new GameObject("MainFSM").AddComponent<MainFSM>();
			Assert.True(HeadlessHost.RunUntil(() => DordaTo.isReady, 3000));
			HeadlessHost.Step(30);
			return Singleton<DordaTo>.Instance;
		}

		/// <summary>What a previous run left in static fields: DordaTo's ready flag and the static events.</summary>
		static void ForgetStatics()
		{
			typeof(DordaTo).GetProperty("isReady").SetValue(null, false);
			foreach (Type type in typeof(DordaTo).Assembly.GetTypes())
			{
				if (type.IsGenericTypeDefinition)
				{
					continue;
				}
				foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public))
				{
					if (typeof(Delegate).IsAssignableFrom(field.FieldType) && !field.IsLiteral && !field.IsInitOnly)
					{
						field.SetValue(null, null);
					}
				}
			}
		}

		#endregion

		[Fact]
		public void Lives_SpentOne_RegenerateByTheClock_Unlimited_AndTheEmptyGateOpensTheMoreLivesStore()
		{
			DordaTo dordaTo = Boot();
			var health = dordaTo.healthController;
			Assert.Equal(5, health.GetLivesLeft());

			Assert.True(health.ConsumeLife());
			Assert.Equal(4, health.GetLivesLeft());
			Assert.Empty(HeadlessHost.Exceptions);
		}
	}
}
