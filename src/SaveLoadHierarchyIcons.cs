/*
 * Declares an empty plain class that is not a component.
 */
using UnityEngine;

public class SaveLoadHierarchyIcons {
}
