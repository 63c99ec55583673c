/*
 * The skiing state: the player on skis, driven by an Actor_Skier. Lift input jumps and turns the
 * skier in the air, and the base Player rules turn bad landings and hazards into tumbles.
 */
using UnityEngine;

public class Player_Skier : Player
{
}
