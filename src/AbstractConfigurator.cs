/*
 * Base component for configurators: it holds the Configurator handed in through SetConfigurator
 * and shows two spaced inspector toggles for saving and reloading JSON.
 */
using UnityEngine;
using Core.Json;

public class AbstractConfigurator : MonoBehaviour {

    protected Configurator configurator;

    [Space(5f)]
    public bool saveJson;
    [Space(5f)]
    public bool reloadJson;

    public void SetConfigurator(Configurator _configurator)
    {
        configurator = _configurator;
    }

}
