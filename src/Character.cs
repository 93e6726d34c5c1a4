/*
 * Sets up a character from a template, or from an animator prefab name plus actions JSON. It
 * reuses CharacterAnimator and CharacterActions children when they exist and creates them
 * otherwise. Setup runs once per instance. The properties look up the two controllers lazily, and
 * both are torn down when the character is destroyed.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class Character : MonoBehaviour
{
    public string animatorPrefabName;
    public string characterName = string.Empty;
    public string removeMe_Json;
    protected CharacterAnimator animController;
    protected CharacterActions actionsController;

    public CharacterAnimator Animator 
    {
        get 
        {
            if (animController == null)
            {
                animController = this.GetComponentInChildren<CharacterAnimator>();
            }

            return animController;
        }
    }
    public CharacterActions Actions 
    {
        get
        {
            if (actionsController == null)
            {
                actionsController = this.GetComponentInChildren<CharacterActions>();
            }

            return actionsController;
        }
    }

    public void InitComponent(CharacterTemplate template)
    {
        // The template serializes its content first, and then actionsSerialized is written to JSON
        // with JsonFx.
        template.SerializeContent();
        string animator = template.model;
        string actions = JsonFx.Json.JsonWriter.Serialize(template.actionsSerialized);
        InitComponent(animator, actions);
    }
    private bool inited;
    /// <summary>
    /// Guarded by inited, so later calls are ignored even when they pass different arguments.
    /// </summary>
    public void InitComponent(string _animatorPrefabName, string _actionsJson)
    {
        if (!inited)
        {
            inited = true;
            animController = this.GetComponentInChildren<CharacterAnimator>();
            // Actions are set up only inside this branch, so with no prefab name and no animator
            // child, neither controller is initialized.
            if (!string.IsNullOrEmpty(_animatorPrefabName) || animController != null)
            {
                if (animController == null)
                {
                    // Loads the prefab by name from a Resources folder, then parents it under this
                    // character at zero local position and rotation.
                    animController = Instantiate(Resources.Load<CharacterAnimator>(_animatorPrefabName));
                    // The name comes from the animatorPrefabName field, falling back to the game
                    // object's name; the parameter is not used for it.
                    animController.name = (string.IsNullOrEmpty(animatorPrefabName) ? this.gameObject.name : animatorPrefabName) + "_Animator";
                    animController.transform.parent = this.transform;
                    animController.transform.localPosition = Vector3.zero;
                    animController.transform.localRotation = Quaternion.identity;
                }
                if (animController != null)
                {
                    animController.InitController();
                }

                actionsController = this.GetComponentInChildren<CharacterActions>();
                if (!string.IsNullOrEmpty(_actionsJson) || actionsController != null)
                {
                    if (actionsController == null)
                    {
                        GameObject gameObject = new GameObject(animatorPrefabName + "_Actions");
                        gameObject.transform.parent = this.transform;
                        {
                            gameObject.transform.localPosition = Vector3.zero;
                            actionsController = gameObject.AddComponent<CharacterActions>();
                            // Only a newly created actions controller receives the JSON; an
                            // existing child keeps its own data.
                            actionsController.Deserialize(_actionsJson);
                        }
                    }

                    if (actionsController != null)
                    {
                        actionsController.InitController();
                    }
                }
            }
        }       
    }

    /// <summary>
    /// Lets each controller clean up when the character is destroyed.
    /// </summary>
    void OnDestroy()
    {
        if (animController != null)
        {
            animController.DestroyController();
        }

        if (actionsController != null)
        {
            actionsController.DestroyController();
        }
    }

    public void ForceDestruction()
    {
        Destroy(gameObject);
    }
}
