/*
 * Boots the game through TestGame.Boot and checks the settings that boot applies: the sound switch
 * and its listener volume, which must hold through a second Boot(false), and the frame rate, which
 * drops to 15 in the City state and in low-performance mode and returns to 30 otherwise.
 */
using UnityEngine;
using Xunit;

public class BootTests
{
	[Fact]
	public void SoundSettingFlipsAndSurvivesARestart()
	{
		TestGame.Boot();
		Assert.True(SettingMgr.sound_on);
		Assert.Equal(0.5f, AudioListener.volume);
		SettingMgr.SwitchSounds();
		Assert.False(SettingMgr.sound_on);
		Assert.Equal(0f, AudioListener.volume);

		TestGame.Boot(false);
		Assert.False(SettingMgr.sound_on);
		Assert.Equal(0f, AudioListener.volume);
	}

	[Fact]
	public void FrameRateFollowsTheCityState()
	{
		TestGame.Boot();
		Assert.Equal(30, Application.targetFrameRate);
		// A float is compared to four decimal places.
		Assert.Equal(0.03f, Time.fixedDeltaTime, 4);
		GlobalManager.instance.eventService.FireEvent("enter_City_state");
		Assert.Equal(15, Application.targetFrameRate);
		GlobalManager.instance.eventService.FireEvent("leave_City_state");
		Assert.Equal(30, Application.targetFrameRate);
		BatteryMgr.instance.StartLowPerfMode();
		Assert.Equal(15, Application.targetFrameRate);
		BatteryMgr.instance.StartHighPerfMode();
		Assert.Equal(30, Application.targetFrameRate);
	}
}
