using UnityEngine;
using UnityEditor;

public class XMLVariableConverter
{
}
