/*
 * Stores the planet name given to SetPlanet; NextPlanet passes it to DroidBayFSM.LoadNextChapter
 * and then calls the inherited ExitButton. If SetPlanet was never called, planet is null.
 */
using System;
using ObnoNex.UI.Windows;
using ObnoNex.DroidBay;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using ElmeNex.Core.Utils;

public class PlanetUnlockedWindowLogic : RenneZoWindowLogic
{
    private String planet;

    public void SetPlanet(String _planet) {

        planet = _planet;
    }

    public void NextPlanet() {

        Singleton<DroidBayFSM>.Instance.LoadNextChapter(planet);
        ExitButton();
    }
}
