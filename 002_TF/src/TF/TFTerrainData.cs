/*
 * Holds a heightfield sampled from a texture and turns it into terrain meshes through an
 * editor-utility interface. CreateFromTexture must run first: it fills heights and nodeLength,
 * which both GetHeight overloads and the terrain collider depend on. Meshes are written in chunks
 * of about 65000 vertices, each saved as a numbered asset. Numbered assets past the last chunk
 * written are emptied.
 */
using System.Collections.Generic;
using UnityEngine;



namespace TF {
	[CreateAssetMenu(fileName="TFTerrainData")]
	public class TFTerrainData : ScriptableObject   {

		public Texture2D heightMap;
		public float length = 512;
		public bool finite = true;
		[HideInInspector]
		public float nodeLength;
		[HideInInspector]
		public float[] heights = null;
		public float verticalScale = 1;

		private string terrainPath = "Assets/TheForce/terrain/terrainMesh";

        public float GetHeight(int x, int y) {
            // Row-major: y picks the row, and each row is heightMap.width long. Both indices must
            // lie inside the map.
            return heights[y*heightMap.width + x];
        }

		public float GetHeight(float x, float z) {
            int nodeX = Mathf.FloorToInt(x/nodeLength);
            int nodeY = Mathf.FloorToInt(z/nodeLength);

            // rx and ry give the position inside the cell, from 0 to 1. Example: nodeLength 2, x 3
            // and z 1 give cell (1,0) with rx 0.5 and ry 0.5. Their sum is 1, so the triangle at
            // corner (x+1,y+1) is used.
            float rx = (x - nodeX*nodeLength)/nodeLength;
            float ry = (z - nodeY*nodeLength)/nodeLength;
            float result;
            // The cell is split along the diagonal from (x+1,y) to (x,y+1), matching the terrain
            // collider's triangles; each half is a plane through its three corners.
            if(rx+ry < 1) {
                var h00 = GetHeight(nodeX, nodeY);
                result = h00 + (GetHeight(nodeX+1, nodeY) - h00)*rx + (GetHeight(nodeX, nodeY+1) - h00)*ry;
            }
            else {
                var h11 = GetHeight(nodeX+1, nodeY+1);
                result = h11 + (GetHeight(nodeX+1, nodeY) - h11)*(1-ry) + (GetHeight(nodeX, nodeY+1) - h11)*(1-rx);
            }
            return result;
		}
		
		void SetupMesh(Mesh mesh, List<Vector3> vertices, List<int> triangles0) {

			// The triangles are emptied first so that the new vertex array may be shorter than the
			// indices already stored.
			mesh.triangles = new int[0];
			mesh.vertices = vertices.ToArray();
			mesh.triangles = triangles0.ToArray();
			mesh.RecalculateNormals();
			mesh.RecalculateBounds();
		}
		
		void CreateOrUpdateMesh(List<Vector3> vertices, List<int> triangles0, int meshId, ITFUtilsEditor utilsEditor) {
			var assetPath = terrainPath + meshId.ToString("D3") + ".asset";
            
			Mesh mesh = utilsEditor.LoadAssetAtPath<Mesh>(assetPath);

			if(mesh != null) {
				SetupMesh(mesh, vertices, triangles0);
				utilsEditor.SetDirty(mesh);
			}
			else {
				mesh = new Mesh();
				SetupMesh(mesh, vertices, triangles0);
				utilsEditor.CreateAsset(mesh, assetPath);
			}
            // The lists are cleared so that the caller can fill the next chunk into them.
            vertices.Clear();
            triangles0.Clear();
		}
		
		public void CreateFromTexture(bool smooth, ITFUtilsEditor utilsEditor) {
			if(heightMap == null) return;

			Color[] pixels = heightMap.GetPixels();
			heights = new float[heightMap.width*heightMap.height];

			for(int y=0; y<heightMap.height; y++) {
				for(int x=0; x<heightMap.width; x++) {
					Color color = pixels[y*heightMap.width + x];
					// Height is the mean of red, green and blue times verticalScale; alpha is
					// ignored.
					heights[y* heightMap.width + x] = (color.r+color.g+color.b)*verticalScale/3f;
				}
			}
			
			// nodeLength divides by width, not width - 1, so the mesh spans (width - 1) *
			// nodeLength.
			nodeLength = length/heightMap.width;

			List<Vector3> vertices = new List<Vector3>();
			List<int> triangles = new List<int>();


			int faceIndex = 0;
			int meshId = 0;


			if(!smooth) {
				for(int y=0; y<heightMap.height; y++) {
					for(int x=0; x<heightMap.width; x++) {
						if(x<heightMap.width-1 && y<heightMap.height-1) {
							// Flat mode gives every cell six vertices of its own, so cells share
							// no normals; faceIndex counts vertices.
							vertices.Add(new Vector3(x*nodeLength, GetHeight(x, (y+1)), (y+1)*nodeLength));
							vertices.Add(new Vector3((x+1)*nodeLength, GetHeight(x+1, y), y*nodeLength));
							vertices.Add(new Vector3(x*nodeLength, GetHeight(x, y), y*nodeLength));

							vertices.Add(new Vector3((x+1)*nodeLength, GetHeight(x+1, (y+1)), (y+1)*nodeLength));
							vertices.Add(new Vector3((x+1)*nodeLength, GetHeight(x+1, y), y*nodeLength));
							vertices.Add(new Vector3(x*nodeLength, GetHeight(x, y+1), (y+1)*nodeLength));
            
							triangles.Add(faceIndex);
							triangles.Add(faceIndex+1);
							triangles.Add(faceIndex+2);
							triangles.Add(faceIndex+3);
							triangles.Add(faceIndex+4);
							triangles.Add(faceIndex+5);
                            faceIndex += 6;
                            // 65000 is not a multiple of 6, so a chunk ends at 65004 vertices.
                            if(faceIndex >= 65000) {
                                CreateOrUpdateMesh(vertices, triangles, meshId, utilsEditor);

                                faceIndex = 0;
                                ++meshId;
                            }
						}
					}
				}

			}
			else {
                int yStart = 0;
                // Smooth mode shares grid vertices and writes bands of yDelta rows: width 256
                // gives 253 rows, which is 64768 vertices.
                int yDelta = 65000/heightMap.width;
                while(true) {
                    int yEnd = Mathf.Min(heightMap.height, yStart+yDelta);
                    int y;
                    for(y=yStart; y<yEnd; y++) {
                        for(int x=0; x<heightMap.width; x++) {
						    vertices.Add(new Vector3(x*nodeLength, GetHeight(x, y), y*nodeLength));
						    // Triangles join only rows within the band. The next band starts at
						    // this band's last row (yStart += yDelta - 1), so neighbouring bands
						    // meet at a repeated row.
						    if(x<heightMap.width-1 && y<yEnd-1) {
							    triangles.Add(x+(y+1-yStart)*heightMap.width);
							    triangles.Add(x+1+(y-yStart)*heightMap.width);
							    triangles.Add(x+(y-yStart)*heightMap.width);

							    triangles.Add(x+1+(y+1-yStart)*heightMap.width);
							    triangles.Add(x+1+(y-yStart)*heightMap.width);
							    triangles.Add(x+(y+1-yStart)*heightMap.width);
						    }
					    }
				    }
					// After the last band the loop ends with that band's data unsaved; the write
					// below stores it.
					if(y==heightMap.height) break;
					CreateOrUpdateMesh(vertices, triangles, meshId, utilsEditor);
                    faceIndex = 0;
                    ++meshId;
                    yStart += yDelta-1;
				}

			}

			CreateOrUpdateMesh(vertices, triangles, meshId, utilsEditor);
            faceIndex = 0;
            ++meshId;

			// clear meshes left over from previous sessions.
			while(true) {
		
				var assetPath = terrainPath + meshId.ToString("D3") + ".asset";
				
				Mesh meshs = utilsEditor.LoadAssetAtPath<Mesh>(assetPath);
				
				if(meshs != null) {
					meshs.triangles = new int[0];
					meshs.vertices = new Vector3[0];
					utilsEditor.SetDirty(meshs);
				}
				else {
					break;
				}
				
				++meshId;
			}
		}
	}
}
