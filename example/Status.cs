/*
 * Prints a snapshot of the running game to a writer. Describe walks the UI tree from the currency
 * label's parent, following only active children. Print adds lines for the shark, the camera, each
 * weather handler, follower and creature, then the progress read back through Controller.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// What the screen shows, in words: the active panels and their labels, the stamina left, the shark, the
/// camera, the weather, the follower, each active creature, and the saved progress.
/// </summary>
public static class Status
{
	static string Describe(Transform t)
	{
		string text = t.name;
		UILabel label = t.GetComponent<UILabel>();
		UISlider slider = t.GetComponent<UISlider>();
		if (label != null)
		{
			text += " \"" + label.text + "\"";
		}
		if (slider != null)
		{
			// The slider holds a fraction of the full time: 0.25 of a 120 s game prints 30.0 s
			// left.
			text += " " + (slider.value * Controller.GetGameTime()).ToString("F1") + " s left";
		}
		List<string> shown = new List<string>();
		for (int i = 0; i < t.childCount; i++)
		{
			// Hidden children are skipped whole, so nothing under a hidden panel is listed.
			if (t.GetChild(i).gameObject.activeSelf)
			{
				shown.Add(Describe(t.GetChild(i)));
			}
		}
		return shown.Count > 0 ? text + " [" + string.Join(", ", shown) + "]" : text;
	}

	public static void Print(TextWriter output)
	{
		GameController gc = GameController.SharedController();
		output.WriteLine("-- " + Application.loadedLevelName + " at " + Time.time.ToString("F1") + " s, " + Controller.GetGameType());
		output.WriteLine("screen: " + Describe(gc.currencyLabel.transform.parent));
		Transform shark = gc.player.transform;
		output.WriteLine("shark: " + shark.position + " facing " + shark.forward + ", speed " + gc.player.rigidbody.velocity.magnitude.ToString("F1") + ", " + gc.player.animation.playing);
		Transform cam = Camera.main.transform;
		output.WriteLine("camera: " + cam.position + " looking " + cam.forward);
		foreach (EffectsHandler effects in GameObject.FindObjectsOfType<EffectsHandler>())
		{
			// The first active effect is named; Array.Find returns null when none is active, which
			// prints as clear.
			GameObject rain = System.Array.Find(effects.rainEffects, r => r.activeSelf);
			output.WriteLine("weather: " + (rain == null ? "clear" : rain.name));
		}
		foreach (FollowTarget follower in GameObject.FindObjectsOfType<FollowTarget>())
		{
			output.WriteLine("follower: " + follower.transform.position);
		}
		foreach (Enemy enemy in GameObject.FindObjectsOfType<Enemy>())
		{
			output.WriteLine("creature: " + enemy.name + " " + enemy.Type + " at " + enemy.transform.position + ", " + enemy.animation.playing
				+ ", health " + enemy.energyBar.valueCurrent + "/" + enemy.energyBar.valueMax + " " + enemy.energyBar.GetComponent<EnergyBarToolkit.FilledRenderer3D>().textureBarColor
				+ ", looks " + enemy.GetComponentInChildren<Renderer>().material);
		}
		string stars = string.Empty;
		for (int i = 1; i <= Controller.maxAdventures; i++)
		{
			if (Controller.IsAdventureUnlocked(i))
			{
				// Locked adventures are left out, so a gap in the numbers marks one.
				stars += " " + i + ":" + Controller.GetLevelStars(i);
			}
		}
		output.WriteLine("saved: currency " + Controller.GetCurrency() + ", total kills " + Controller.GetTotalKills() + ", games " + Controller.GetGamePlayCount()
			+ ", unlocked" + (Controller.IsTurtleUnlocked() ? " turtle" : string.Empty) + (Controller.IsDolphinUnlocked() ? " dolphin" : string.Empty)
			+ (Controller.IsOrcaUnlocked() ? " orca" : string.Empty) + (Controller.IsOctopusUnlocked() ? " octopus" : string.Empty)
			+ ", adventures' stars" + stars);
	}
}
