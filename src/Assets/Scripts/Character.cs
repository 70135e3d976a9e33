/*
 * A GameObj subclass that adds no behavior of its own.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class Character : GameObj {
}
