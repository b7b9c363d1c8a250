/*
 * Checks start-up: the consent gate on a first launch, the quality profile chosen at boot, and the
 * main camera's effects. Booting with consent false shows the consent panel only while no team
 * save exists. Engine.Reset followed by a second Boot starts again from the saved file.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartTests : GameTest
{
	[Fact]
	public void FirstStartAsksConsentThenLoadsFrontendAndSavesTheTeam()
	{
		Boot(consent: false);
		Assert.Equal("boot", SceneManager.GetActiveScene().name);
		Assert.True(Program.Find("GDPR/Panel").activeSelf);
		// No save is written before consent.
		Assert.False(File.Exists(TeamPath));

		Run("call GDPR.OnButtonSoundsGood", "wait 5");
		// Consent writes the team save at version 7.
		Assert.Equal(7, (int)Team["version"]);
		// The new player's save resumes the FTUE on its first mission.
		Assert.True(SceneManager.GetSceneByName("Frontend").isLoaded);
		Assert.IsType<HUDScreen>(ScreenManager.Instance.GetTopScreen());

		// A second start finds team.json and skips the consent panel.
		Engine.Reset();
		Boot(consent: false);
		Frames(3);
		Assert.True(SceneManager.GetSceneByName("Frontend").isLoaded);
		Assert.IsType<HUDScreen>(ScreenManager.Instance.GetTopScreen());
	}

	[Fact]
	public void QualityProfileChainIsAppliedAndAButtonAppliesAnother()
	{
		Boot();
		Assert.Contains("Applying profile: Battery Saver", Log.ToString());
		// Boot applies Battery Saver, which selects the Low tier.
		Assert.Equal((int)QualitySettingsProfile.QualityTier.Low, QualitySettings.Level);
		// The child's own value overrides its parent's; the parent's other values still apply.
		Assert.Equal(ShadowQuality.Disable, QualitySettings.shadows);
		Assert.Equal(2, QualitySettings.shadowCascades);

		Run("key F1", "wait 2");
		var graphics = Program.Find("DebugMenu/GraphicsSettings");
		// The debug menu lists two profile buttons; the second applies the High tier with all
		// shadows.
		Assert.Equal(2, graphics.transform.childCount);
		Run("press DebugMenu/GraphicsSettings/ButtonPrefab(Clone)#2");
		Assert.Equal((int)QualitySettingsProfile.QualityTier.High, QualitySettings.Level);
		Assert.Equal(ShadowQuality.All, QualitySettings.shadows);
	}

	[Fact]
	public void CameraComponentsRunOnTheMainCamera()
	{
		Boot();
		Frames(2);
		// After two frames the camera components have set the outline width and exposure globals
		// and blitted at least once.
		Assert.Equal(4f, Shader.GlobalValues["_OutlinePixelWidth"]);
		Assert.True(Shader.GlobalValues.ContainsKey("uExposure"));
		Assert.True(Graphics.BlitCount > 0);
		Assert.NotNull(Program.Find("Main Camera").GetComponent<RTT>()._image.texture);
		// The 3D camera child stays inactive.
		Assert.False(Program.Find("Main Camera/Camera3D").activeSelf);
	}
}
