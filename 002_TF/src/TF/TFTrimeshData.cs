/*
 * Builds an octree over a mesh's triangles, stored as a ScriptableObject asset, and answers box
 * queries against it. CreateFromMesh copies the vertices and index triples and computes each
 * triangle's bounding box and the mesh bounds. From those bounds it gives each triangle a depth
 * level, then pushes every triangle down from the root cell until the triangle reaches its level
 * or the depth limit. Cells live in a flat list linked by child indices, with a dictionary from
 * packed address to list position; after deserialization the dictionary and the derived cell and
 * triangle fields are rebuilt. GetTouchedPrimitives walks the tree and collects the ids of
 * triangles in cells that overlap a box.
 */
namespace TF
{
	using UnityEngine;
	using System.Collections.Generic;
	
	[CreateAssetMenu(fileName = "TFTrimeshData")]
	public class TFTrimeshData : ScriptableObject, ISerializationCallbackReceiver
	{
		/// <summary>
		/// Octree node: Unity serializes only the public fields (address and the two index lists);
		/// everything else is derived from the address and the owning asset by Init, so Init must
		/// run before any geometry test.
		/// </summary>
		[System.Serializable]
		public class Cell
		{
			public uint       address;   // 32bits address (one byte each for level, Z, Y and X)
			internal uint      level;
			internal uint      X;         // cell X position 
			internal uint      Y;         // cell Y position
			internal uint      Z;         // cell Z position
			internal Vector3   size;
			internal Vector3   cellMin;    // local to parent
			internal Vector3   cellMax;    // local to parent
			internal TFTrimeshData parent;
			internal Color32   color;
			
			/// <summary>
			/// Size must be computed before min and max, because getMin and getMax read it.
			/// </summary>
			public void Init( TFTrimeshData _parent)
			{
				parent = _parent;
				
				level = getLevel(address);
				X = getX(address);
				Y = getY(address);
				Z = getZ(address);

				size = getSize();
				cellMin = getMin();
				cellMax = getMax();

				// Maps the cell position to 0..1 by dividing by the 2^level cells per axis; for
				// example level 2 with X = 3 gives red 3/4 = 0.75.
				color = new Color((float)this.X / (1<<(int)(this.level)), (float)this.Y / (1<<(int)(this.level)), (float)this.Z / (1<<(int)(this.level)), 1f);
			}
			
			public List<int> triangles = new List<int>();
			public List<int> childrenIndices = new List<int>();
			
			public Cell (TFTrimeshData _parent, uint _address)
			{
				this.triangles = new List<int>();
				address = _address;
				Init(_parent);
			}
			
			/// <summary>
			/// Overlap test between the triangle's bounding box and this cell's padded box; a box
			/// that only touches the cell counts as overlapping.
			/// </summary>
			public bool PartlyContainsTriangle(int _triangleId)
			{
				Triangle _triangle = parent.triangles[_triangleId];
				
				var _bounds = new Bounds();
				_bounds.SetMinMax(_triangle.min, _triangle.max);
				
				return !FullyExcludes(_bounds);
			}
			/// <summary>
			/// Inclusive test that the triangle's whole bounding box lies within the padded cell
			/// box.
			/// </summary>
			public bool FullyContainsTriangle(int _triangleId)
			{
				Triangle _triangle = parent.triangles[_triangleId];
				
				if( _triangle.min.x >= cellMin.x &&
				   _triangle.min.y >= cellMin.y &&
				   _triangle.min.z >= cellMin.z &&
				   _triangle.max.x <= cellMax.x &&
				   _triangle.max.y <= cellMax.y &&
				   _triangle.max.z <= cellMax.z)
					return true;
				
				return false;
			}
			
			/// <summary>
			/// True only when the boxes are separated on some axis; because the comparisons are
			/// strict, touching faces do not count as separated.
			/// </summary>
			public bool FullyExcludes(Bounds bounds)
			{
				if( bounds.min.x > cellMax.x ||
				   bounds.min.y > cellMax.y ||
				   bounds.min.z > cellMax.z ||
				   bounds.max.x < cellMin.x ||
				   bounds.max.y < cellMin.y ||
				   bounds.max.z < cellMin.z)
					return true;
				
				return false;
			}

			/// <summary>
			/// Stores the triangle here when it is no finer than this cell, or when children would
			/// reach maxLevel. Otherwise it tries all eight children at level + 1 (coordinates
			/// 2X..2X+1 on each axis) and recurses into each one the triangle's box overlaps. A
			/// triangle spanning children is therefore stored in several cells. With maxLevel 6, a
			/// level 4 cell still descends (5 &lt; 6), but a level 5 cell stores (6 &lt; 6 fails),
			/// so level 5 is the deepest.
			/// </summary>
			public void AddTriangle(int _triangleId)
			{
				Triangle _triangle = parent.triangles[_triangleId];
				
				if( _triangle.level > level
				   && (level + 1) < parent.maxLevel)
				{
					for(uint childCellX = this.X*2; childCellX < this.X*2+2; childCellX++)
					{
						for(uint childCellY = this.Y*2; childCellY < this.Y*2+2; childCellY++)
						{
							for(uint childCellZ = this.Z*2; childCellZ < this.Z*2+2; childCellZ++)
							{
								uint newAddress = getAddress(level+1,childCellX,childCellY,childCellZ);
								// This temporary cell only serves the overlap test; it is dropped
								// if the address is already registered.
								Cell newCell = new Cell(parent, newAddress);
								
								if(newCell.PartlyContainsTriangle(_triangleId))
								{
									if (parent.cellsDictionary.ContainsKey(newAddress))
									{
										newCell = parent.cells[parent.cellsDictionary[newAddress]];
									}
									else
									{
										// The child is registered and linked only on first
										// creation, so each child appears once in this cell's
										// childrenIndices.
										parent.cellsDictionary.Add(newAddress,parent.cells.Count);
										childrenIndices.Add(parent.cells.Count);
										parent.cells.Add(newCell);

									}
									newCell.AddTriangle(_triangleId);
								}
							}
						}
					}
				}
				else
				{
					triangles.Add(_triangleId);

					// Triangle is a struct, so the colour must be written back into the array; a
					// triangle stored in several cells keeps the colour of the last one.
					_triangle.color = this.color;
					parent.triangles[_triangleId] = _triangle;
				}
			}
			
			/// <summary>
			/// Packs one byte each, for example level 1, z 1, y 0, x 1 gives 0x01010001.
			/// </summary>
			public static uint getAddress(uint _level, uint x, uint y, uint z)
			{
				return (_level<<24) + (z<<16) + (y<<8) + (x);
			}
			
			public static uint getX(uint _address)
			{
				return (_address) & 255;
			}
			
			public static uint getY(uint _address)
			{
				return (_address>>8) & 255;
			}
			
			public static uint getZ(uint _address)
			{
				return (_address>>16) & 255;
			}
			
			public static uint getLevel(uint _address)
			{
				return (_address>>24) % 255;
			}
			
			/// <summary>
			/// Halves the mesh size once per level, so a level 3 cell is one eighth of the mesh on
			/// each axis.
			/// </summary>
			public Vector3 getSize()
			{
				Vector3 _size = parent.size;
				uint l = this.level;
				while(l!=0)
				{
					_size/=2.0f;
					l--;
				}
				
				return _size;
			}
			
			/// <summary>
			/// Offset from the mesh minimum by cell index times cell size, padded outward by small
			/// so that triangles lying on a cell face still overlap it.
			/// </summary>
			public Vector3 getMin()
			{
				Vector3 _cellMin = parent.meshMin;
				
				_cellMin += Vector3.Scale(size, new Vector3(X,Y,Z));
				
				return _cellMin - new Vector3(parent.small,parent.small,parent.small);
			}
			
			public Vector3 getMax()
			{
				Vector3 _cellMax = parent.meshMin;
				
				_cellMax += Vector3.Scale(size, new Vector3(X+1,Y+1,Z+1));
				
				return _cellMax + new Vector3(parent.small,parent.small,parent.small);
			}
			
			/// <summary>
			/// The caller has already checked this cell, so its own triangles are added without a
			/// test; only children that overlap the bounds are visited. The hash set merges
			/// triangles stored in several cells.
			/// </summary>
			public void GetAllTriangles(Bounds bounds, HashSet<int> touchedPrimitivesHashSet)
			{
				for(int t = 0; t<triangles.Count;t++)
				{
					touchedPrimitivesHashSet.Add(triangles[t]);
				}
				
				if(childrenIndices != null)
				{
					for(int c = 0; c<childrenIndices.Count;c++)
					{
						var childCell = parent.cells[childrenIndices[c]];
						if(!childCell.FullyExcludes(bounds))
						{
							childCell.GetAllTriangles(bounds, touchedPrimitivesHashSet);
						}
					}
				}
			}
		}

		[System.Serializable]
		public struct Triangle
		{
			public ushort i0;
			public ushort i1;
			public ushort i2;
			public ushort pad;
			internal Vector3 min;
			internal Vector3 max;
			internal int level;
			internal Color32 color;
			
			public void ComputeMinMax( TFTrimeshData trimeshData)
			{
				// Axis-aligned box of the three vertices; the asset's vertices must already be
				// set.
				min = trimeshData.vertices[i0];
				min = Vector3.Min(min,trimeshData.vertices[i1]);
				min = Vector3.Min(min,trimeshData.vertices[i2]);
				max = trimeshData.vertices[i0];
				max = Vector3.Max(max,trimeshData.vertices[i1]);
				max = Vector3.Max(max,trimeshData.vertices[i2]);
			}
			
			/// <summary>
			/// Counts halvings of the mesh's largest extent while it still exceeds the triangle's
			/// largest extent: mesh 10 and triangle 1 go 5, 2.5, 1.25, 0.625, giving level 4. It
			/// needs min, max and the mesh size to be set.
			/// </summary>
			public void ComputeLevel(TFTrimeshData trimeshData)
			{
				Vector3 _size = max-min;
				float _from = Mathf.Max(_size.x,_size.y,_size.z);
				float _to = Mathf.Max(trimeshData.size.x,trimeshData.size.y,trimeshData.size.z);
				
				level = 0;
				while(_from<_to)
				{
					_to/=2.0f;
					level++;
				}
			}
		}

		/// <summary>
		/// Because of the (level + 1) &lt; maxLevel test, cells reach at most level maxLevel - 1.
		/// </summary>
		public uint maxLevel = 6;
		public List<Cell> cells = new List<Cell>();
		/// <summary>
		/// Unity does not serialize this dictionary, so OnAfterDeserialize rebuilds it from cells.
		/// </summary>
		private Dictionary<uint, int> cellsDictionary = new Dictionary<uint, int>();
		/// <summary>
		/// Padding added to every cell box.
		/// </summary>
		public float small = 0.0001f;

		public Vector3[]   vertices;
		public Triangle[]  triangles;
		
		public Mesh 	mesh;
		public Vector3  meshMin;
		public Vector3  meshMax;
		public Vector3  size;	// size dimensions

		public bool modifyMeshColor = true;
		
		/// <summary>
		/// Scratch set reused by each query.
		/// </summary>
		private HashSet<int> 	touchedPrimitivesHashSet = new HashSet<int>();
		
		public List<int>	triangleIDs;
		
		
		/// <summary>
		/// The order of steps matters: mesh bounds from all triangles, then size, then levels
		/// (which read size), then insertion (which reads levels and cell boxes).
		/// </summary>
		public void CreateFromMesh(ITFUtilsEditor utilsEditor)
		{
			utilsEditor.DisplayProgressBar("Create From Mesh","",0);

			cells = new List<Cell>();
			cellsDictionary = new Dictionary<uint, int>();
			
			int[] indices = this.mesh.triangles;
			
			Debug.Log("indices "+indices.Length/3);
			int numberOfTriangles = indices.Length/3;
	
			this.triangles = new Triangle[numberOfTriangles];
			Color32[] vertexColors = new Color32[this.mesh.vertexCount];
			
			this.vertices = this.mesh.vertices;
			
			meshMin = new Vector3(float.MaxValue,float.MaxValue,float.MaxValue);
			meshMax = new Vector3(float.MinValue,float.MinValue,float.MinValue);
			
			triangleIDs = new List<int>();
			
			for(int t = 0; t<numberOfTriangles;t++)
			{
				this.triangles[t].i0 = (ushort)indices[t*3];
				this.triangles[t].i1 = (ushort)indices[t*3+1];
				this.triangles[t].i2 = (ushort)indices[t*3+2];
				this.triangles[t].ComputeMinMax(this);
				meshMin = Vector3.Min(meshMin,this.triangles[t].min);
				meshMax = Vector3.Max(meshMax,this.triangles[t].max);
				triangleIDs.Add(t);
			}
			size = meshMax-meshMin;
			
			for(int t = 0; t<numberOfTriangles;t++)
			{
				this.triangles[t].ComputeLevel(this);
			}
			
			// Address 0 is level 0 at coordinates 0, which spans the whole mesh.
			Cell rootCell = new Cell(this, 0);
			
			cellsDictionary.Add(0,0);
			cells.Add(rootCell);
			
			for(int t = 0; t<numberOfTriangles;t++)
			{
				utilsEditor.DisplayProgressBar("Create From Mesh","Processing triangle "+t+"/"+numberOfTriangles,(float)t/numberOfTriangles);
				
				cells[ cellsDictionary[0] ].AddTriangle(t);

				Triangle tri = this.triangles[t];
				// One colour per vertex, as colors32 requires; a vertex shared by several
				// triangles takes the colour of the last one.
				vertexColors[tri.i0] = tri.color;
				vertexColors[tri.i1] = tri.color;
				vertexColors[tri.i2] = tri.color;

			}


			utilsEditor.ClearProgressBar();

			if (modifyMeshColor)
				this.mesh.colors32 = vertexColors;
		}
		
		/// <summary>
		/// The bounds are compared with cell boxes built from the raw mesh vertices, so they must
		/// be in that space. The returned list is the same object on every call and is overwritten
		/// by the next query.
		/// </summary>
		public List<int> GetTouchedPrimitives(Bounds boundsInTrimeshSpace)
		{
			touchedPrimitivesHashSet.Clear();
			
			cells[0].GetAllTriangles(boundsInTrimeshSpace, touchedPrimitivesHashSet);

			touchedPrimitivesList.Clear();
			touchedPrimitivesList.AddRange(touchedPrimitivesHashSet);
			
			return touchedPrimitivesList;
		}
		
		private List<int>       touchedPrimitivesList   = new List<int>(100);
		
		public void OnBeforeSerialize()
		{
		}
		
		/// <summary>
		/// List position becomes the dictionary value, which matches the positions stored in
		/// childrenIndices. Triangle boxes and levels are not serialized, so they are recomputed
		/// here: min and max first, because ComputeLevel reads them.
		/// </summary>
		public void OnAfterDeserialize()
		{
			cellsDictionary = new Dictionary<uint, int>();
			int i = 0;
			foreach(var cell in cells)
			{
				cell.Init(this);
				cellsDictionary.Add(cell.address, i);
				i++;
			}
			
			for(i = 0; i<triangles.Length;i++)
			{
				triangles[i].ComputeMinMax(this);
				triangles[i].ComputeLevel(this);
			}
		}
	
	}
}
