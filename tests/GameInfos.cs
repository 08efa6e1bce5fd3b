using System.Collections.Generic;
using Civ4MapGenerator.GameInfo;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Civ4Editor.Tests
{
	/// <summary>
	/// The provider is one per process, so Preload runs once, here, and its progress calls are
	/// kept for the test of Preload. Every test that needs the infos calls Load first.
	/// </summary>
	public static class GameInfos
	{
		public static readonly List<string> Progress = new List<string>();

		static GameInfos()
		{
			GameInfoProvider.Preload((current, total, message) => Progress.Add(current + "/" + total));
		}

		public static GameInfoProvider Load()
		{
			return GameInfoProvider.Instance;
		}
	}
}
