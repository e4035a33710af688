/*
 * Unity component exposing a public list of text assets; lifecycle methods empty.
 */
using UnityEngine;
using System.Collections.Generic;

public class AssetLoadingHelper : MonoBehaviour
{
	private void Start() 
	{
	
	}

	private void Update() 
	{

	}

	public List< TextAsset > textAssets_ = null;
}
