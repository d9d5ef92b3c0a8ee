/*
 * Declares an empty class whose only member is a public parameterless constructor.
 */
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class UtilTools
{
	public UtilTools ()
	{
	}
}
