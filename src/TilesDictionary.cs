/*
 * Declares TilesDictionary as a class with no members.
 */
using UnityEngine;

public class TilesDictionary {

}
