/*
 * Callback types: one for a value of any type, one for a GameObject.
 */
using UnityEngine;

namespace calvadorGame
{
    public delegate void CallFn<T>(T value);

    public delegate void VoidDelegate(GameObject go);
}
