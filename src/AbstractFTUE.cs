using Core.Json;
using ObnoNex.FTUESystem;


public abstract class AbstractFTUE
{
    /// <summary>
    /// Concrete FTUEs hook into scene events and keep their own tweak state.
    /// </summary>
    protected AbstractFTUE()
    {
    }

    /// <summary>
    /// Se llama cada vez que se lanza una escena, busca ella misma el tweak correspondiente actualiza el último fue a desbloquear de este tweak utilizando el método CheckTweak
    /// Pueden haber nuances entre el código de este método en cada FTUE, así que son outliers -> utilizar un Check function solo en FTUEActivation
    /// </summary>
    /// <param name="scene"></param>
    public abstract void SceneLoaded(string scene);

    /// <summary>
    /// idem sceneloaded pero al descargar escena
    /// </summary>
    /// <param name="scene"></param>
    public abstract void SceneUnloaded(string scene);

    /// <summary>
    /// quita los listeners cuando se desinstancie el objeto
    /// </summary>
    public abstract void Destroy();

    /// <summary>
    /// Compruea que el tweak es válido, activa los FTUEs y comprueba ultimoFTUEUnlock
    /// devuelve false si hay un conflicto de parámetros del tweak en los jsons y por tanto no puede lanzarse el FTUE
    /// </summary>
    protected abstract bool CheckTweak(ValidationData data);

}
