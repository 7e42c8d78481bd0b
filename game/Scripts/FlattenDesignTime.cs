/*
 * Runs in edit mode. On enable, and whenever FlattenStatic is toggled, it rebuilds one combined
 * skinned child per material from every renderer under this transform. DoIt first destroys the
 * objects made by the previous merge and re-enables the renderers it hid. It then walks the
 * hierarchy recursively, grouping renderers by each of their shared materials.
 * FlattenSkinnedRenderers builds the meshes and hides the sources. Unlike Flatten, a renderer with
 * several materials joins several groups, and only its submeshes that use a group's material are
 * taken. When there are no skinned renderers, a fallback merges the first static group onto this
 * transform as the only bone.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class FlattenDesignTime : MonoBehaviour {

	private Dictionary<Material,List<SkinnedMeshRenderer>> 	skinnedGroups;
	private Dictionary<Material,List<MeshRenderer>> 		staticGroups;
	/// <summary>
	/// The last FlattenStatic value seen, so Update rebuilds only on a change. OnEnable syncs it
	/// before its own rebuild, so enabling does not trigger a second one.
	/// </summary>
	private bool											oldFlattenStaticVal 	= true;
	
	public bool 								FlattenStatic		= true;

	/// <summary>
	/// What the last merge made and hid. The next merge removes and shows them again first, so
	/// merges do not pile up and a renderer left out of a merge is not left hidden.
	/// </summary>
	private List<GameObject>								flattenedObjects	= new List<GameObject>();
	private List<Renderer>									hiddenRenderers		= new List<Renderer>();

	void OnEnable(){
        oldFlattenStaticVal = FlattenStatic;
        DoIt();
	}

    private void GetSkinnedMeshRenderers(Transform t) {
        SkinnedMeshRenderer skinnedMeshRenderer = t.gameObject.GetComponent<SkinnedMeshRenderer>();

        if (skinnedMeshRenderer != null) {
            // Adds the renderer once per material slot. A renderer listing the same material twice
            // appears twice in that group, which FlattenSkinnedRenderers filters out.
            foreach (Material mat in skinnedMeshRenderer.sharedMaterials) {
                if (skinnedGroups.ContainsKey(mat)) {
                    skinnedGroups[mat].Add(skinnedMeshRenderer);
                } else {
                    skinnedGroups.Add(mat, new List<SkinnedMeshRenderer>() { skinnedMeshRenderer });
                }
            }
        }

        // Recurses through every descendant, including inactive ones, since Transform enumeration
        // lists all direct children.
        foreach (Transform child in t) {

            GetSkinnedMeshRenderers(child);
        }
    }

    private void GetMeshRenderers(Transform t) {
        MeshRenderer meshRenderer = t.gameObject.GetComponent<MeshRenderer>();

        if (meshRenderer != null) {
            foreach (Material mat in meshRenderer.sharedMaterials) {
                if (staticGroups.ContainsKey(mat)) {
                    staticGroups[mat].Add(meshRenderer);
                } else {
                    staticGroups.Add(mat, new List<MeshRenderer>() { meshRenderer });
                }
            }
        }

        foreach (Transform child in t) {
			
			GetMeshRenderers(child);
		}
	}

	private void DoIt() {
        Debug.Log("DoIt() ");
		// Old merged children must be destroyed immediately, before the walk below, or their
		// renderers would be collected and merged again.
		foreach (GameObject flattened in flattenedObjects) {
			DestroyImmediate(flattened);
		}
		// Re-enabling comes before the rebuild because FlattenSkinnedRenderers skips disabled
		// renderers. The null check skips renderers destroyed since they were hidden.
		foreach (Renderer hidden in hiddenRenderers) {
			if (hidden != null) hidden.enabled = true;
		}
		flattenedObjects.Clear();
		hiddenRenderers.Clear();
		// Initialization stuff
		skinnedGroups			= new Dictionary<Material,List<SkinnedMeshRenderer>>();
		staticGroups 			= new Dictionary<Material, List<MeshRenderer>>();
		
		GetMeshRenderers(this.transform);
		GetSkinnedMeshRenderers(this.transform);

		FlattenSkinnedRenderers();
	}
	
	// Update is called once per frame
	private void Update () {
		if(FlattenStatic != oldFlattenStaticVal){
			oldFlattenStaticVal = FlattenStatic;
			DoIt();
		}
	}

	private void FlattenSkinnedRenderers () {
		float time = Time.realtimeSinceStartup;
		// Collects sources across all groups and hides them only at the end. Hiding inside the
		// loop would make a renderer with two materials look disabled to its second group.
		List<Renderer> merged = new List<Renderer>();
		
		foreach (KeyValuePair<Material, List<SkinnedMeshRenderer>> kvp in skinnedGroups) {
			// Marks where this group's entries begin, so duplicate checks look only at renderers
			// merged for the current material.
			int groupStart = merged.Count;
			
			List<CombineInstance> skinnedInstances 	= new List<CombineInstance>();
			List<Transform> bones 					= new List<Transform>();
			
			Debug.Log("Merging skins associated with: " + kvp.Key.name );
			foreach (SkinnedMeshRenderer skinnedMeshRenderer in kvp.Value) {
				// The IndexOf from groupStart drops a renderer already taken for this group, for
				// example one listing this material in two slots, while still allowing it in other
				// groups.
				if (skinnedMeshRenderer.enabled && merged.IndexOf(skinnedMeshRenderer, groupStart) < 0) {
					for (int index = 0; index < skinnedMeshRenderer.sharedMesh.subMeshCount; index++) {
						// A submesh past the last material slot uses the last material. For
						// example, with 3 submeshes and 2 materials, submesh 2 is checked against
						// slot 1.
						if (skinnedMeshRenderer.sharedMaterials[skinnedMeshRenderer.sharedMaterials.Length <= index ? skinnedMeshRenderer.sharedMaterials.Length - 1 : index] == kvp.Key) {
							CombineInstance ci = new CombineInstance();
							ci.mesh = skinnedMeshRenderer.sharedMesh;
							ci.subMeshIndex = index;
							skinnedInstances.Add(ci);
						}
					}
					
					Debug.Log("Collecting bones now for skinned mesh: " + skinnedMeshRenderer.name);
					foreach (Transform t in skinnedMeshRenderer.bones) {
						bones.Add(t);
						Debug.Log("Adding bone "+t.name);
					}
					
					merged.Add(skinnedMeshRenderer);
				}
			}
			
			// At this point we have keyvalue pair
			GameObject go 				= new GameObject();
			flattenedObjects.Add(go);
			SkinnedMeshRenderer skinnedTo 	= go.AddComponent<SkinnedMeshRenderer>();
			go.transform.parent 			= this.gameObject.transform;
			go.transform.localScale 		= Vector3.one;
			go.transform.localPosition 	= Vector3.zero;
			go.transform.localRotation 	= Quaternion.identity;
			go.name 						= "!FlatSkinned["+kvp.Key.name+"]";

			skinnedTo.sharedMesh 			= new Mesh();
			skinnedTo.sharedMesh.CombineMeshes(skinnedInstances.ToArray(), true, false);
			skinnedTo.bones 				= bones.ToArray();
			skinnedTo.material 			= kvp.Key;
			
			if(FlattenStatic){
				List<Vector3> combineVertices			= new List<Vector3>(skinnedTo.sharedMesh.vertices);
				List<int> combineTriangles 			= new List<int>(skinnedTo.sharedMesh.triangles);
				List<BoneWeight> combineWeights		= new List<BoneWeight>(skinnedTo.sharedMesh.boneWeights);
				List<Vector2> combineUVs 				= new List<Vector2>(skinnedTo.sharedMesh.uv);
				List<Vector3> combineNormals			= new List<Vector3>(skinnedTo.sharedMesh.normals);
				List<Vector4> combineTangents			= new List<Vector4>(skinnedTo.sharedMesh.tangents);
				
				if(staticGroups.ContainsKey(kvp.Key)){
					foreach(MeshRenderer meshRenderer in staticGroups[kvp.Key]){
						// Skips a static renderer already merged into this group because it lists
						// the material twice.
						if(merged.IndexOf(meshRenderer, groupStart) >= 0) continue;
						MeshFilter meshFilter = meshRenderer.gameObject.GetComponent<MeshFilter>();
						
						if(meshRenderer.enabled && meshFilter != null){
							int boneIndex = -1;
							for(int index = 0; index < bones.Count; index++) {
								if(bones[index] == meshRenderer.gameObject.transform.parent) {
									boneIndex = index;
								}
							}
							
							if(boneIndex != -1){
								Vector3[] meshVertices 		= meshFilter.sharedMesh.vertices;
								int[] meshTriangles 			= meshFilter.sharedMesh.triangles;
								Vector3[] meshNormals 		= meshFilter.sharedMesh.normals;
								Vector4[] meshTangents 		= meshFilter.sharedMesh.tangents;
								Vector2[] meshUVs 			= meshFilter.sharedMesh.uv;
								
								int currentVertexCount 		= combineVertices.Count;
								
								
								for(int index=0; index<meshVertices.Length; index++){
									BoneWeight boneWeight 	= new BoneWeight();
									boneWeight.boneIndex0 	= boneIndex;
									boneWeight.weight0 		= 1.0f;
									
									combineVertices.Add(meshVertices[index]);
									combineWeights.Add(boneWeight);
									combineUVs.Add(meshUVs[index]);
									combineNormals.Add(meshNormals[index]);
									combineTangents.Add(meshTangents[index]);
									
								}
								
								// All vertices of the static mesh were appended above, but only
								// triangles of submeshes drawn with this group's material are
								// added. The other vertices stay unreferenced.
								for(int sub=0; sub<meshFilter.sharedMesh.subMeshCount; sub++){
									if(meshRenderer.sharedMaterials[Mathf.Min(sub, meshRenderer.sharedMaterials.Length - 1)] != kvp.Key) continue;
									meshTriangles = meshFilter.sharedMesh.GetTriangles(sub);
									for(int index=0; index<meshTriangles.Length; index++){
										combineTriangles.Add(meshTriangles[index]+currentVertexCount);
									}
								}
								
								merged.Add(meshRenderer);
							}
						}
					}
				}
				
				skinnedTo.sharedMesh.vertices 			= combineVertices.ToArray();
				skinnedTo.sharedMesh.triangles 		= combineTriangles.ToArray();
				skinnedTo.sharedMesh.boneWeights 		= combineWeights.ToArray();
				skinnedTo.sharedMesh.uv 				= combineUVs.ToArray();
				skinnedTo.sharedMesh.normals 			= combineNormals.ToArray();
				skinnedTo.sharedMesh.tangents			= combineTangents.ToArray();
			}
			
		}

		// Every source gathered across all groups is hidden and recorded, so the next DoIt can
		// show it again.
		foreach (Renderer mergedRenderer in merged) {
			mergedRenderer.enabled = false;
		}
		hiddenRenderers.AddRange(merged);

		// this is hacky...
		if (skinnedGroups.Count <= 0 && FlattenStatic && staticGroups.Count > 0) {

				// Fallback: no skinned groups exist, so an empty combine is built with this
				// transform as the only bone. Only static meshes whose direct parent is this
				// transform get appended.
				List<CombineInstance> skinnedInstances 	= new List<CombineInstance>();
				List<Transform> bones 					= new List<Transform>();
				
				bones.Add(this.transform);

				GameObject go 						= new GameObject();
				flattenedObjects.Add(go);
				SkinnedMeshRenderer skinnedTo 		= go.AddComponent<SkinnedMeshRenderer>();

				// Only the first static group is used, so static renderers with other materials
				// are not merged here.
				KeyValuePair<Material, List<MeshRenderer>> kvp = GetFirstStaticGroups();
				
				go.transform.parent 					= this.gameObject.transform;
				go.transform.localScale 				= Vector3.one;
				go.transform.localPosition 			= Vector3.zero;
				go.transform.localRotation 			= Quaternion.identity;
				go.name 								= "!FlatSkinned";
				
				skinnedTo.sharedMesh 					= new Mesh();
				skinnedTo.sharedMesh.CombineMeshes(skinnedInstances.ToArray(), true, false);
				skinnedTo.bones 						= bones.ToArray();
				skinnedTo.material 					= kvp.Key;
				
				if(FlattenStatic){
					List<Vector3> combineVertices			= new List<Vector3>(skinnedTo.sharedMesh.vertices);
					List<int> combineTriangles 			= new List<int>(skinnedTo.sharedMesh.triangles);
					List<BoneWeight> combineWeights		= new List<BoneWeight>(skinnedTo.sharedMesh.boneWeights);
					List<Vector2> combineUVs 				= new List<Vector2>(skinnedTo.sharedMesh.uv);
					List<Vector3> combineNormals			= new List<Vector3>(skinnedTo.sharedMesh.normals);
					List<Vector4> combineTangents			= new List<Vector4>(skinnedTo.sharedMesh.tangents);

					if(staticGroups.ContainsKey(kvp.Key)){
						foreach(MeshRenderer meshRenderer in staticGroups[kvp.Key]){
							MeshFilter meshFilter = meshRenderer.gameObject.GetComponent<MeshFilter>();
							
							if(meshRenderer.enabled && meshFilter != null){
								int boneIndex = -1;
								for(int index = 0; index < bones.Count; index++) {
									if(bones[index] == meshRenderer.gameObject.transform.parent) {
										boneIndex = index;
									}
								}
								
								if(boneIndex != -1){
									Vector3[] meshVertices 		= meshFilter.sharedMesh.vertices;
									int[] meshTriangles 			= meshFilter.sharedMesh.triangles;
									Vector3[] meshNormals 		= meshFilter.sharedMesh.normals;
									Vector4[] meshTangents 		= meshFilter.sharedMesh.tangents;
									Vector2[] meshUVs 			= meshFilter.sharedMesh.uv;
									
									int currentVertexCount 		= combineVertices.Count;
									
									
									for(int index=0; index<meshVertices.Length; index++){
										BoneWeight boneWeight 	= new BoneWeight();
										boneWeight.boneIndex0 	= boneIndex;
										boneWeight.weight0 		= 1.0f;
										
										combineVertices.Add(meshVertices[index]);
										combineWeights.Add(boneWeight);
										combineUVs.Add(meshUVs[index]);
										combineNormals.Add(meshNormals[index]);
										combineTangents.Add(meshTangents[index]);
										
									}
									
									for(int index=0; index<meshTriangles.Length; index++){
										combineTriangles.Add(meshTriangles[index]+currentVertexCount);
									}
									
									// Hidden and recorded right away, since this path does not go
									// through the merged list.
									meshRenderer.enabled = false;
									hiddenRenderers.Add(meshRenderer);
								}
							}
						}
					}
						
					skinnedTo.sharedMesh.vertices 			= combineVertices.ToArray();
					skinnedTo.sharedMesh.triangles 		= combineTriangles.ToArray();
					skinnedTo.sharedMesh.boneWeights 		= combineWeights.ToArray();
					skinnedTo.sharedMesh.uv 				= combineUVs.ToArray();
					skinnedTo.sharedMesh.normals 			= combineNormals.ToArray();
					skinnedTo.sharedMesh.tangents			= combineTangents.ToArray();
					// One identity bind pose matches the single bone, which is this transform
					// itself.
					skinnedTo.sharedMesh.bindposes = new Matrix4x4[]{Matrix4x4.identity};
				}
		}

		Debug.Log("Skinned renderers flattened at startup in " + ((int)((Time.realtimeSinceStartup-time)*1000)) + " ms");
	}

	/// <summary>
	/// Returns the first entry the dictionary enumerates, or a pair of nulls when it is empty. The
	/// only caller checks that staticGroups is non-empty first.
	/// </summary>
	private KeyValuePair<Material, List<MeshRenderer>> GetFirstStaticGroups() {
		foreach (KeyValuePair<Material, List<MeshRenderer>> kvp in staticGroups) {
			return kvp;
		}

		return new KeyValuePair<Material, List<MeshRenderer>>(null, null);
	}
}
