/*
 * Merges the skinned meshes on the listed objects into one new skinned child of this object per
 * material, once, when the game starts. ResetDictionaries groups each listed object's
 * SkinnedMeshRenderer and MeshRenderer by its first shared material, after swapping it through the
 * replacement arrays. FlattenSkinnedRenderers then builds each group's combined mesh and disables
 * the source renderers. When FlattenStatic is set, static meshes whose parent transform is one of
 * the merged bones are appended with full weight on that bone, so they follow it rigidly.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class Flatten : MonoBehaviour {

	/// <summary>
	/// Set by the first FlattenIt call, so later calls, including the one from Start, return
	/// without merging a second time.
	/// </summary>
	private bool 						jobsDone 			= false;

	public GameObject[] 				objectsToFlatten;
	/// <summary>
	/// Parallel to materialReplacements. A renderer whose material equals materialsToReplace[i] is
	/// grouped under materialReplacements[i], and the first match wins.
	/// </summary>
	public Material[] 					materialsToReplace;
	public Material[] 					materialReplacements;

	/// <summary>
	/// Keyed by material after replacement. Filled by ResetDictionaries and read by
	/// FlattenSkinnedRenderers.
	/// </summary>
	public Dictionary<Material,List<MeshRenderer>> 		staticGroups;
	public Dictionary<Material,List<SkinnedMeshRenderer>> 	skinnedGroups;

	public bool 								FlattenStatic		= true;

	public void Start(){
		FlattenIt();
	}

	public void FlattenIt(){
		if(jobsDone) {
			return;
		}
		jobsDone = true;

		FlattenSkinnedRenderers();
	}

	public void ResetDictionaries(){
		// First link skinned up, only accounting for one level deep (the root material)
		skinnedGroups = new Dictionary<Material,List<SkinnedMeshRenderer>>();
		// Returning here leaves staticGroups at its old value. Because skinnedGroups is empty, the
		// merge loop never reads it.
		if(objectsToFlatten == null || objectsToFlatten.Length <= 0){
			return;
		}

		foreach(GameObject go in objectsToFlatten){
			if(go == null) {
				continue;
			}

			SkinnedMeshRenderer smr = go.GetComponent<SkinnedMeshRenderer>();

			if(smr != null) {
				// Only the first material slot is considered, so a renderer joins exactly one
				// group.
				Material mat = smr.sharedMaterial;

				// Replace materials if matching
				for(int i=0; i<materialsToReplace.Length; i++){
					if(mat == materialsToReplace[i]) {
						mat = materialReplacements[i];
						break;
					}
				}


				// Renderers that end up with the same material share one list. For example, three
				// bodies using material A become one group of three.
				if(skinnedGroups.ContainsKey(mat)){
					skinnedGroups[mat].Add(smr);
				}
				else {
					skinnedGroups.Add(mat,new List<SkinnedMeshRenderer>(){smr});
				}
			}
		}
		
		staticGroups = new Dictionary<Material, List<MeshRenderer>>();
		foreach(GameObject go in objectsToFlatten){
			if(go == null) {
				continue;
			}
			
			MeshRenderer smr = go.GetComponent<MeshRenderer>();
			
			if(smr != null) {
				Material mat = smr.sharedMaterial;
				
				// Replace materials if matching
				for(int i=0; i<materialsToReplace.Length; i++){
					if(mat == materialsToReplace[i]) {
						mat = materialReplacements[i];
						break;
					}
				}
				
				
				if(staticGroups.ContainsKey(mat)){
					staticGroups[mat].Add(smr);
				}
				else {
					staticGroups.Add(mat,new List<MeshRenderer>(){smr});
				}
			}
		}
	}

	private void FlattenSkinnedRenderers () {
		// Real time is used so the logged duration at the end counts even if Time.timeScale is
		// zero.
		float time = Time.realtimeSinceStartup;
		ResetDictionaries();

		foreach (KeyValuePair<Material, List<SkinnedMeshRenderer>> kvp in skinnedGroups) {

			List<CombineInstance> skinnedInstances 	= new List<CombineInstance>();
			List<Transform> bones = new List<Transform>();

			foreach (SkinnedMeshRenderer skinnedMeshRenderer in kvp.Value) {
				if (skinnedMeshRenderer.enabled) {
					// Every submesh becomes its own CombineInstance. CombineMeshes below merges
					// them all into a single submesh drawn with the group's material.
					for (int index = 0; index < skinnedMeshRenderer.sharedMesh.subMeshCount; index++) {
						CombineInstance ci = new CombineInstance();
						ci.mesh = skinnedMeshRenderer.sharedMesh;
						ci.subMeshIndex = index;
						skinnedInstances.Add(ci);
					}

					foreach (Transform t in skinnedMeshRenderer.bones) {
						bones.Add(t);
					}

					// Disabled so that only the merged copy draws.
					skinnedMeshRenderer.enabled = false;
				}
			}
			
			// At this point we have keyvalue pair
			GameObject go 							= new GameObject();
			SkinnedMeshRenderer skinnedTo 			= go.AddComponent<SkinnedMeshRenderer>();
			// The identity local transform matters because CombineMeshes is called with
			// useMatrices false, so vertices keep each source mesh's own space.
			go.transform.parent 					= this.gameObject.transform;
            go.transform.localScale 				= Vector3.one;
            go.transform.localPosition 				= Vector3.zero;
            go.transform.localRotation 				= Quaternion.identity;
            go.layer 								= this.gameObject.layer;
			go.name 								= "!FlatSkinned["+kvp.Key.name+"]";

			skinnedTo.bones 						= bones.ToArray();
			skinnedTo.sharedMesh 					= new Mesh();
			skinnedTo.sharedMesh.CombineMeshes(skinnedInstances.ToArray(), true, false);
			skinnedTo.material 						= kvp.Key;

			// Copies the combined arrays into lists so that static geometry can be appended before
			// the arrays are written back.
			if(FlattenStatic){
				List<Vector3> combineVertices		= new List<Vector3>(skinnedTo.sharedMesh.vertices);
				List<int> combineTriangles 			= new List<int>(skinnedTo.sharedMesh.triangles);
				List<BoneWeight> combineWeights		= new List<BoneWeight>(skinnedTo.sharedMesh.boneWeights);
				List<Vector2> combineUVs 			= new List<Vector2>(skinnedTo.sharedMesh.uv);
				List<Vector3> combineNormals		= new List<Vector3>(skinnedTo.sharedMesh.normals);
				List<Vector4> combineTangents		= new List<Vector4>(skinnedTo.sharedMesh.tangents);
				
				if(staticGroups.ContainsKey(kvp.Key)){
					foreach(MeshRenderer meshRenderer in staticGroups[kvp.Key]){
						MeshFilter meshFilter = meshRenderer.gameObject.GetComponent<MeshFilter>();
						
						if(meshRenderer.enabled && meshFilter != null){
							int boneIndex = -1;
							// Finds the bone that is this static object's parent. If that bone
							// appears more than once, the last index wins.
							for(int index = 0; index < bones.Count; index++) {
								if(bones[index] == meshRenderer.gameObject.transform.parent) {
									boneIndex = index;
								}
							}
							
							if(boneIndex != -1){
								Vector3[] meshVertices 		= meshFilter.sharedMesh.vertices;
								int[] meshTriangles 		= meshFilter.sharedMesh.triangles;
								Vector3[] meshNormals 		= meshFilter.sharedMesh.normals;
								Vector4[] meshTangents 		= meshFilter.sharedMesh.tangents;
								Vector2[] meshUVs 			= meshFilter.sharedMesh.uv;
								
								// Offsets the static triangles past the existing vertices. For
								// example, with 100 combined vertices, triangle (0,1,2) becomes
								// (100,101,102).
								int currentVertexCount 		= combineVertices.Count;
								
								
								for(int index=0; index<meshVertices.Length; index++){
									// A single weight of 1 on the parent bone makes the static
									// mesh move rigidly with that bone.
									BoneWeight boneWeight 		= new BoneWeight();
									boneWeight.boneIndex0 		= boneIndex;
									boneWeight.weight0 			= 1.0f;
									
									combineVertices.Add(meshVertices[index]);
									combineWeights.Add(boneWeight);
									combineUVs.Add(meshUVs[index]);
									combineNormals.Add(meshNormals[index]);
									combineTangents.Add(meshTangents[index]);
									
								}
								
								for(int index=0; index<meshTriangles.Length; index++){
									combineTriangles.Add(meshTriangles[index]+currentVertexCount);
								}
								
								meshRenderer.enabled = false;
							}
						}
					}
				}
			
				// Vertices must be assigned before triangles, because Unity rejects triangle
				// indices past the current vertex count.
				skinnedTo.sharedMesh.vertices 			= combineVertices.ToArray();
				skinnedTo.sharedMesh.triangles 			= combineTriangles.ToArray();
				skinnedTo.sharedMesh.boneWeights 		= combineWeights.ToArray();
				skinnedTo.sharedMesh.uv 				= combineUVs.ToArray();
				skinnedTo.sharedMesh.normals 			= combineNormals.ToArray();
				skinnedTo.sharedMesh.tangents			= combineTangents.ToArray();
			}

		}

		Debug.Log("Skinned renderers flattened at startup in " + ((int)((Time.realtimeSinceStartup-time)*1000)) + " ms");
	}
}
