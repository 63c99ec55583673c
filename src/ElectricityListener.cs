/*
 * Shows the effects object while any electricity arc is zapping a player, and hides it a set delay
 * after the zap ends. It listens to the static zap events on FXElectricityArc only while enabled.
 */
using UnityEngine;

public class ElectricityListener : MonoBehaviour
{
    public GameObject effects;
    public float disableDelay = 2f;

    private void OnEnable()
    {
        effects.SetActive(false);
        FXElectricityArc.PlayerZapBegin += OnPlayerZapBegin;
        FXElectricityArc.PlayerZapEnd += OnPlayerZapEnd;
    }

    private void OnDisable()
    {
        effects.SetActive(false);
        CancelInvoke();
        FXElectricityArc.PlayerZapBegin -= OnPlayerZapBegin;
        FXElectricityArc.PlayerZapEnd -= OnPlayerZapEnd;
    }

    private void OnPlayerZapBegin(Player player, ElectricityTrigger trigger)
    {
        effects.SetActive(true);
        // A new zap cancels any pending hide, so back-to-back zaps keep the effects visible.
        CancelInvoke();
    }

    private void OnPlayerZapEnd(Player player, ElectricityTrigger trigger)
    {
        Invoke("Disable", disableDelay);
    }

    private void Disable()
    {
        effects.SetActive(false);
    }
}
