using UnityEngine;
using Xunit;

public class StartTests {
	[Fact]
	public void TheGameStartsOnTheTitleWithTheSavedRecord() {
		Game.NewRecord();
		PlayerPrefs.SetInt("myLevel", 1);
		PlayerPrefs.SetInt("myCoin", 1234);
		PlayerPrefs.Save();
		Game.Start("frames 60");
		Assert.Equal(GameUI.ST_TITLE, GameUI.state);
		Assert.Equal(1234, GameUI.myCoin);
		Assert.Contains("state ST_TITLE", Game.Run("status")[0]);
	}
}
