/*
 * Records the object's name when Start runs, also in edit mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class DeleteOnEdit : MonoBehaviour
{
    string gameObjectName;

    void Start()
    {
        gameObjectName = this.name;
    }
}
