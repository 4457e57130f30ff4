/*
 * Assigns one shared material to every renderer found under this object when Start ran.
 */
using UnityEngine;
 using UnityEngine.Rendering;
 public sealed class EnvironmentShaderHelper :MonoBehaviour
 {
 	public Material[] material;
 	 /// <summary>
 	 /// Empty until Start, so earlier ChangeMaterial calls change nothing.
 	 /// </summary>
 	 Renderer[] rends = new Renderer[0];
 	void Start()
 	{
 		rends= GetComponentsInChildren<Renderer>();
 	}
 	public void ChangeMaterial(Material mat)
 	{
 		for (int i =0; i< rends.Length;i++)
		{
			rends[i].sharedMaterial = mat;
		}
 	}
}
