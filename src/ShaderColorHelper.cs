/*
 * Colors a character's gradient materials from a text color combination, from saved data or from
 * random HSV picks, and swaps its renderers between two material sets by quality level. Start
 * caches the child renderers; ChangeColors, Randomize, SetSmear, CurrentToJson and the visibility
 * check all loop over those arrays, so they act on nothing until Start has run. Update reapplies
 * ColorCombination whenever the string changes, and every 0.1 seconds sets isVisible when any
 * skinned renderer is visible. CurrentToJson reads the eight gradient colors back into a JSON
 * string and stores it in ColorCombination, which Update then applies on the next frame when
 * autoUpdate is on.
 */
using System.Collections.Generic;
using UnityEngine;
using EasyEditor;

public class ShaderColorHelper : MonoBehaviour {
	public string ColorCombination;
	/// <summary>
	/// Last applied combination; Update compares against it so colors are reapplied only when the
	/// string changes.
	/// </summary>
	string lastColorCombination;

	public float dissolve;
	float lastDissolve;

	public bool isVisible;
	public bool randomOnStart;
	public bool lockSkin, lockClothing, lockDetails, lockEyes;
	public bool forceLighterColors;
	public bool forceDarkerColors;

	/// <summary>
	/// Every value Randomize computes is clamped to 0..1 first and then to this range.
	/// </summary>
	public float lowerClamp;
	public float upperClamp = 1;

	/// <summary>
	/// Records which material set is on, so OnEnable swaps only when it disagrees with the quality
	/// level.
	/// </summary>
	bool usingLowEndMaterial;
	Smear sm;
	public bool autoUpdate = true;
	public DynamicBone[] dynamicBones;

	public  bool UseSaved = true;

	float lastUpdatedVisible;

	/// <summary>
	/// Start empty so that loops running before Start iterate nothing instead of failing on null.
	/// </summary>
	Renderer[] rends = new Renderer[0];
	SkinnedMeshRenderer[] srends = new SkinnedMeshRenderer[0];

	void Start(){
		rends = GetComponentsInChildren<Renderer>();
		srends = GetComponentsInChildren<SkinnedMeshRenderer>();

		// Start calls ChangeToSaved after this, so saved colors go onto the materials just
		// assigned.
		if (QualitySettings.GetQualityLevel() <= 1) {
			LowEndMaterial(false);
		} else if (QualitySettings.GetQualityLevel() > 1 && usingLowEndMaterial) {
			LowEndMaterial(true);
		}
		if(UseSaved){
			ChangeToSaved();
		}
	}

	/// <summary>
	/// highEnd false, the default, assigns PlayerMaterialMac and turns dynamic bones off; true
	/// assigns PlayerMaterial and turns them on. Smear is disabled either way, and renderers
	/// carrying a ParticleSystem keep their material.
	/// </summary>
	public void LowEndMaterial(bool highEnd=false){
		usingLowEndMaterial = !highEnd;
		if(sm==null){
			sm = GetComponentInChildren<Smear>();
		}
		if(dynamicBones==null){
			dynamicBones = GetComponentsInChildren<DynamicBone>();
		}
		if(dynamicBones!=null){
			for(int i=0;i<dynamicBones.Length;i++){
				dynamicBones[i].enabled = highEnd;
			}
		}
		if(sm!=null){
			sm.enabled = false;
		}
		foreach(SkinnedMeshRenderer t in srends){
			Debug.Log("Doing optimization");
			t.material = highEnd==false ? ResourcesManager.get.PlayerMaterialMac : ResourcesManager.get.PlayerMaterial;
		}
		foreach(Renderer t in rends){
			if (t.GetComponent<ParticleSystem>()==null) {
				t.material = highEnd==false ? ResourcesManager.get.PlayerMaterialMac : ResourcesManager.get.PlayerMaterial;
			}
		}
	}

	void OnEnable() {
		if (QualitySettings.GetQualityLevel() <= 1 && !usingLowEndMaterial) {
			LowEndMaterial(false);
		} else if (QualitySettings.GetQualityLevel() > 1 && usingLowEndMaterial) {
			LowEndMaterial(true);
		}			
		
		// After the delay, DelayedRandomize also writes the new colors into ColorCombination
		// through CurrentToJson.
		if(randomOnStart){
			Invoke("DelayedRandomize",0.1f);
		}
	}

	public void ChangeToSaved(){
		string cc = SaveManager.GetString("charcolors",string.Empty);
		// Strings of five or fewer characters, as when nothing is saved, are ignored and the
		// current colors kept.
		if(cc.Length>5){
			ColorCombination = cc;
			ChangeColors(false);
		}
	}

	void DelayedRandomize(){
		Randomize();
		CurrentToJson();
	}

	void Update() {
		if (Application.isEditor) {
			if (Input.GetKeyUp (KeyCode.P)) {
				Randomize ();
			}
		}
		
		// Strings of two or fewer characters are never applied.
		if (autoUpdate && ColorCombination.Length > 2 && ColorCombination != lastColorCombination) {
			lastColorCombination = ColorCombination;
			ChangeColors (false);
		}
		
		if(Get.IntervalElapsedSince(lastUpdatedVisible,0.1f)){
			lastUpdatedVisible = Time.time;
			isVisible = false;
			for(int i=0;i<srends.Length;i++){
				if(srends[i].isVisible){
					isVisible = true;
				}
			}
		}
	}
	
	[Inspector]
	public void InspectorChangeColors () {
		// Edits the shared unlit asset, so every user of that material sees the change.
		Get.SetGradientsFromText (Resources.Load("unlit") as Material, ColorCombination,false,false,false,false);
	}
	
	[Inspector]
	public string CurrentToJson () {
		// Falls back to the unlit asset; in play mode the material of the last active skinned
		// renderer wins.
		Material mat = Resources.Load("unlit") as Material;
		
		if(Application.isPlaying){
			for(int i=0;i<srends.Length;i++){
				if(srends[i].gameObject.activeInHierarchy)
					mat = srends[i].material;
			}
		}
		
		JSONObject JSON = new JSONObject ();
		JSON.AddField ("G1_1", mat.GetColor ("_EyesStart").ToString ());
		JSON.AddField ("G1_2", mat.GetColor ("_EyesEnd").ToString ());
		JSON.AddField ("G2_1", mat.GetColor ("_SkinStart").ToString ());
		JSON.AddField ("G2_2", mat.GetColor ("_SkinEnd").ToString ());
		JSON.AddField ("G3_1", mat.GetColor ("_ClothingStart").ToString ());
		JSON.AddField ("G3_2", mat.GetColor ("_ClothingEnd").ToString ());
		JSON.AddField ("G6_1", mat.GetColor ("_DetailsStart").ToString ());
		JSON.AddField ("G6_2", mat.GetColor ("_DetailsEnd").ToString ());

		ColorCombination = JSON.ToString ();
		return JSON.ToString ();
	}
	
	[Inspector]
	public void Randomize () {
		List<Material> mats = new List<Material>();
		
		// In play mode it collects per-renderer material instances, so only this character
		// changes; otherwise it edits the unlit asset.
		if(Application.isPlaying){
			for(int i=0;i<srends.Length;i++){
				mats.Add(srends[i].material);
			}
			for(int i=0;i<rends.Length;i++){
				mats.Add(rends[i].material);
			}
		}
		else
			mats.Add(Resources.Load("unlit") as Material);

		float hue1, sat1, val1;
		float brightness = 0;
		Color newColor = Color.white;
			
		// For each unlocked part: random hue and saturation; start value is brightness plus 0.1
		// and end value brightness minus 0.4, e.g. brightness 0.5 gives 0.6 and 0.1 with the
		// default clamps. When both force flags are set, the darker range wins.
		if (!lockDetails) {
			hue1 = Random.Range (0.01f, 0.99f);
			sat1 = Random.Range (0.01f, 0.99f);
			brightness = Random.Range (0.35f, 0.79f);

			if (forceLighterColors) {
				brightness = Random.Range (0.4f, 1f); 
			}
			if (forceDarkerColors) {
				// Details alone use 0 to 0.55 when forced darker; the other parts use 0.2 to 0.75.
				brightness = Random.Range (0.0f, 0.55f); 
			}

			val1 = Mathf.Clamp (Mathf.Clamp (brightness + 0.1f, 0f, 1f), lowerClamp, upperClamp);
			newColor = Color.HSVToRGB (hue1, sat1, val1);

			foreach (Material m in mats) {
				m.SetColor ("_DetailsStart", newColor);
			}

			val1 = Mathf.Clamp (Mathf.Clamp (brightness - 0.4f, 0f, 1f), lowerClamp, upperClamp);
			newColor = Color.HSVToRGB (hue1, Mathf.Clamp (sat1, 0f, 1f), val1);

			foreach (Material m in mats) {
				m.SetColor ("_DetailsEnd", newColor);
			}
		}
		if (!lockClothing) {
			hue1 = Random.Range (0.01f, 0.99f);
			sat1 = Random.Range (0.01f, 0.99f);
			brightness = Random.Range (0.35f, 0.79f);

			if (forceLighterColors) {
				brightness = Random.Range (0.4f, 1f); 
			}
			if (forceDarkerColors) {
				brightness = Random.Range (0.2f, 0.75f); 
			}

			val1 = Mathf.Clamp (Mathf.Clamp (brightness + 0.1f, 0f, 1f), lowerClamp, upperClamp);
			newColor = Color.HSVToRGB (hue1, sat1, val1);

			foreach (Material m in mats) {
				m.SetColor ("_ClothingStart", newColor);
			}

			val1 = Mathf.Clamp (Mathf.Clamp (brightness - 0.4f, 0f, 1f), lowerClamp, upperClamp);
			// Clothing's end color shifts hue by up to 0.2 either way, clamped to 0..1.
			newColor = Color.HSVToRGB (Mathf.Clamp (hue1 + Random.Range (-0.2f, 0.2f), 0f, 1f), Mathf.Clamp (sat1, 0f, 1f), val1);

			foreach (Material m in mats) {
				m.SetColor ("_ClothingEnd", newColor);
			}
		}
		if (!lockSkin) {
			hue1 = Random.Range (0.01f, 0.99f);
			sat1 = Random.Range (0.01f, 0.99f);
			// Skin's base brightness range is narrower than the other parts'.
			brightness = Random.Range (0.35f, 0.65f);

			if (forceLighterColors) {
				brightness = Random.Range (0.4f, 1f); 
			}
			if (forceDarkerColors) {
				brightness = Random.Range (0.2f, 0.75f); 
			}

			val1 = Mathf.Clamp (Mathf.Clamp (brightness + 0.1f, 0f, 1f), lowerClamp, upperClamp);
			newColor = Color.HSVToRGB (hue1, sat1, val1);

			foreach (Material m in mats) {
				m.SetColor ("_SkinStart", newColor);
			}

			val1 = Mathf.Clamp (Mathf.Clamp (brightness - 0.4f, 0f, 1f), lowerClamp, upperClamp);
			newColor = Color.HSVToRGB (hue1, Mathf.Clamp (sat1, 0f, 1f), val1);

			foreach (Material m in mats) {
				m.SetColor ("_SkinEnd", newColor);
			}
		}
		if (!lockEyes) {
			hue1 = Random.Range (0.01f, 0.99f);
			sat1 = Random.Range (0.01f, 0.99f);
			brightness = Random.Range (0.35f, 0.79f);

			if (forceLighterColors) {
				brightness = Random.Range (0.4f, 1f); 
			}
			if (forceDarkerColors) {
				brightness = Random.Range (0.2f, 0.75f); 
			}

			val1 = Mathf.Clamp (Mathf.Clamp (brightness + 0.1f, 0f, 1f), lowerClamp, upperClamp);
			newColor = Color.HSVToRGB (hue1, sat1, val1);

			foreach (Material m in mats) {
				m.SetColor ("_EyesStart", newColor);
			}

			// Eyes subtract 0.5 rather than 0.4, so brightness 0.5 gives an end value of 0.
			val1 = Mathf.Clamp (Mathf.Clamp (brightness - 0.5f, 0f, 1f), lowerClamp, upperClamp);
			newColor = Color.HSVToRGB (hue1, Mathf.Clamp (sat1, 0f, 1f), val1);

			foreach (Material m in mats) {
				m.SetColor ("_EyesEnd", newColor);
			}
		}
	}
	
	/// <summary>
	/// shared true writes to sharedMaterial and affects every renderer using that asset; false
	/// writes to each renderer's own instance. The lock flags are passed through to
	/// SetGradientsFromText.
	/// </summary>
	public void ChangeColors (bool shared=true) {
		for(int i=0;i<srends.Length;i++){
			if(shared)
				Get.SetGradientsFromText (srends[i].sharedMaterial, ColorCombination,lockSkin,lockClothing,lockDetails,lockEyes);
			else
				Get.SetGradientsFromText (srends[i].material, ColorCombination,lockSkin,lockClothing,lockDetails,lockEyes);
		}
		for(int i=0;i<rends.Length;i++){
			if(shared)
				Get.SetGradientsFromText (rends[i].sharedMaterial, ColorCombination,lockSkin,lockClothing,lockDetails,lockEyes);
			else
				Get.SetGradientsFromText (rends[i].material, ColorCombination,lockSkin,lockClothing,lockDetails,lockEyes);
		}
	}
	
	/// <summary>
	/// Writes 1 or 0 to _Smear on each renderer's instance material.
	/// </summary>
	public void SetSmear(bool status){		
		for(int i=0;i<srends.Length;i++){
			srends[i].material.SetFloat("_Smear",status==false ? 0 : 1);
		}
		for(int i=0;i<rends.Length;i++){
			rends[i].material.SetFloat("_Smear",status==false ? 0 : 1);
		}
	}
}
