/*
 * Pairs a transition sound type with the sounds played when it shows and when it hides.
 */
using System;
using UnityEngine;


// Mapping between transition sound types and their corresponding sounds
[Serializable]
public class TransitionSoundMapping
{
    public TransitionSoundType type;
    public Sound onShow;
    public Sound onHide;
}
