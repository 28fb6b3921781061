/*
 * Exposes one shared instance; the class declares no state or behaviour.
 */
using UnityEngine;

public class GameControl
{
    public static GameControl main = new GameControl();
}
