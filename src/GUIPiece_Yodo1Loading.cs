/*
 * Declares no members; the gift-pack panel shows and hides it around a store purchase.
 */
using UnityEngine;

public class GUIPiece_Yodo1Loading : GUIPiece
{

}
