/*
 * Keeps the HUD multiplier label and its row of step markers in line with PointManager. The same
 * multiplier or a reset to 1 redraws at once, any other change runs an animated upgrade coroutine,
 * and drops play combo-down effects. While the upgrade runs, incoming changes skip the display but
 * still update currentMultiplier and currentStep, which the coroutine shows when it finishes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HUDMultiplierUpdater : MonoBehaviour
{
    public TextMesh multiplier;
    public TextMesh multiplierX;
    public List<HUDSequenceItem> multiplierCountUps = new List<HUDSequenceItem>();
    public ParticleSystem comboUpSfx;
    public ParticleSystem comboDownSfx;
    private int currentMultiplier = 1;
    private Color32 redCol = new Color32(208, 52, 70, 255);
    private bool currentlyUpgrading = false;
    private int currentStep;

    private void Start()
    {
        PointManager.onMultiplierChanged += OnMultiplierChanged;
    }

    private void OnDestroy()
    {
        PointManager.onMultiplierChanged -= OnMultiplierChanged;
    }

    private void PlayComboUpSfx()
    {
        if (comboUpSfx != null)
        {
	        comboUpSfx.gameObject.SetActive(true);
            comboUpSfx.Play();
        }
		SoundManager.PlaySfx("game_player_combo_up");
    }

    private void PlayComboDownSfx(bool lostMultiplier)
    {
        if (comboDownSfx != null)
        {
	        comboDownSfx.gameObject.SetActive(true);
            comboDownSfx.Play();
        }
		if(lostMultiplier){
			SoundManager.PlaySfx("game_player_combo_down");
		}
    }

    private void OnMultiplierChanged(int multiplier, int steps)
    {
        if (!currentlyUpgrading)
        {
            // A lower multiplier plays the particles and the sound; staying at 1 with fewer steps
            // plays the particles only.
            if(currentMultiplier > multiplier || (multiplier == 1 && currentStep > steps)){
                if(currentMultiplier > multiplier){
                    PlayComboDownSfx(true);
                }
                else{
                    PlayComboDownSfx(false);
                }
            }
            if (multiplier == 1)
            {
                // At multiplier 1 the label is blank and only the step markers show progress.
                this.multiplier.text = string.Empty;
                multiplierX.text = string.Empty;
                MarkMultiplierSteps(steps);
            }
            else if (currentMultiplier == multiplier)
            {
                multiplierX.text = "x";
                this.multiplier.text = multiplier.ToString();
                MarkMultiplierSteps(steps);
            }
            else
            {
                StartCoroutine(HandleUpgrade());
            }
        }

        currentMultiplier = multiplier;
        currentStep = steps;
    }

    private void MarkMultiplierSteps(int amount)
    {
        // The first amount markers light up and the rest go dark; amount 3 with five markers
        // lights indices 0 to 2.
        for (int i = 0; i < multiplierCountUps.Count; i++)
        {
            if (i < amount)
            {
                multiplierCountUps[i].Activate();
            }
            else
            {
                multiplierCountUps[i].Deactivate();
            }
        }
    }

    private IEnumerator HandleUpgrade()
    {
        currentlyUpgrading = true;
        // This lights at most the first five markers; the colour read below needs at least one
        // marker in the list.
        MarkMultiplierSteps(5);
        Color origColor = multiplierCountUps[0].renderer.material.color;
        // Markers turn red one by one, 0.05 s apart, then are restored and switched off in reverse
        // order.
        foreach (HUDSequenceItem item in multiplierCountUps)
        {
            item.renderer.material.color = redCol;
            yield return new WaitForSeconds(0.05f);
        }

        yield return new WaitForSeconds(0.2f);

        Color origTextColor = multiplier.renderer.material.color;
        multiplier.renderer.material.color = redCol;
        Color origXColor = multiplierX.renderer.material.color;
        multiplierX.renderer.material.color = redCol;

        for (int i = multiplierCountUps.Count - 1; i >= 0; i--)
        {
            HUDSequenceItem item = multiplierCountUps[i];
            item.renderer.material.color = origColor;
            item.Deactivate();
            yield return new WaitForSeconds(0.05f);
        }

        yield return new WaitForSeconds(0.2f);
        multiplier.renderer.material.color = origTextColor;
        multiplierX.renderer.material.color = origXColor;

        // Reads the fields rather than values captured at the start, so the latest change made
        // while animating is what appears.
        multiplier.text = currentMultiplier.ToString();
        multiplierX.text = "x";
        PlayComboUpSfx();
        MarkMultiplierSteps(currentStep);
        currentlyUpgrading = false;
    }
}
