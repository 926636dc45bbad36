using System.Text;
using System.Collections.Generic;
using System;
using System.Reflection;
using UnityEngine;
using System.Runtime.InteropServices;
using Unity.Collections.LowLevel.Unsafe;
using RLD;

public class lands : MonoBehaviour
{
	static private int verbose = 0; //for debuging

	// Use this for initialization
	void Start()
	{

	}
	
	// Update is called once per frame
	void Update()
	{

	}

	private struct fieldtobesaved
	{
		public System.Type type;
		public string fieldname;
		public string fieldname2;
	};

	/// <summary>
	/// The default component list for objects without a landsdef. Groups are written in this order
	/// and read back by their type name.
	/// </summary>
	static System.Type[] componentstobesaved = new System.Type[]
		{
			typeof(midevice),
			typeof(misubdevice),
			typeof(Transform),
			typeof(Rigidbody),
			typeof(HingeJoint),
			typeof(MeshFilter),
			typeof(MeshRenderer),
			typeof(FixedJoint)
		};



	static System.Type[] tclass = new Type[] // creating a table to convert class name to class type, because backward looking of class types does not work with the compiler i have
		{
			typeof(midevice),
			typeof(msubsystem),
			typeof(misubdevice),
			typeof(Transform),
			typeof(Rigidbody),
			typeof(HingeJoint),
			typeof(MeshFilter),
			typeof(MeshRenderer),
			typeof(Vector3),
			typeof(Quaternion),
			typeof(Mesh),
			typeof(UnityEngine.Rendering.IndexFormat),
			typeof(UnityEngine.Matrix4x4[]),
			typeof(Bounds),
			typeof(Vector3[]),
			typeof(Vector2[]),
			typeof(Vector4[]),
			typeof(Color[]),
			typeof(Color32[]),
			typeof(BoneWeight[]),
			typeof(HideFlags),
			typeof(Material[]),
			typeof(Material),
			typeof(Color),
			typeof(Color32),
			typeof(Vector2),
			typeof(UnityEngine.MaterialGlobalIlluminationFlags),
			typeof(UnityEngine.MeshCollider),
			typeof(UnityEngine.FixedJoint),
			typeof(UnityEngine.JointMotor),
			typeof(UnityEngine.Texture),
			typeof(subledonecolor)
		};

	/// <summary>
	/// Parallel to tclass: the name at each index must describe the type at the same index, so add
	/// entries to both tables together.
	/// </summary>
	static private string[] sclass = new string[] // creating a table to convert class name to class type, because backward looking of class types does not work with the compiler i have
		{
			"midevice",
			"msubsystem",
			"misubdevice",
			"UnityEngine.Transform",
			"UnityEngine.Rigidbody",
			"UnityEngine.HingeJoint",
			"UnityEngine.MeshFilter",
			"UnityEngine.MeshRenderer",
			"UnityEngine.Vector3",
			"UnityEngine.Quaternion",
			"UnityEngine.Mesh",
			"UnityEngine.Rendering.IndexFormat",
			"UnityEngine.Matrix4x4[]",
			"UnityEngine.Bounds",
			"UnityEngine.Vector3[]",
			"UnityEngine.Vector2[]",
			"UnityEngine.Vector4[]",
			"UnityEngine.Color[]",
			"UnityEngine.Color32[]",
			"UnityEngine.BoneWeight[]",
			"UnityEngine.HideFlags",
			"UnityEngine.Material[]",
			"UnityEngine.Material",
			"UnityEngine.Color",
			"UnityEngine.Color32",
			"UnityEngine.Vector2",
			"UnityEngine.MaterialGlobalIlluminationFlags",
			"UnityEngine.MeshCollider",
			"UnityEngine.FixedJoint",
			"UnityEngine.JointMotor",
			"UnityEngine.Texture",
			"subledonecolor"
		};

	/// <summary>
	/// Matches table names first, such as the Type.ToString names of component groups.
	/// Assembly-qualified names written by varserialize fall through to Type.GetType and are then
	/// accepted only if listed in tclass. Otherwise returns null and logs an error.
	/// </summary>
	static private System.Type typefromstring(string s)
	{
		int sc = sclass.Length;

		for(int a=0;a<sc;a++)
		{
			if(sclass[a]==s)
			{
				return (tclass[a]);
			}
		}

		System.Type T = System.Type.GetType(s);
		if (Array.IndexOf(tclass, T) < 0) T = null; // a file names only the types of the table
		if (T==null) Debug.LogError("typefromstring error "+s);
		return T;
	}

	/// <summary>
	/// Entries are identified in the file by their index in this table, so reordering or inserting
	/// entries changes the meaning of saved files; only append. A name matches case-insensitively,
	/// and only on a member of exactly the listed runtime type.
	/// </summary>
	static private fieldtobesaved[] fieldstobesaved = new fieldtobesaved[]
	{
		new fieldtobesaved(){type = typeof(GameObject),fieldname = "name"},
		new fieldtobesaved(){type = typeof(Transform),fieldname = "localPosition"},
		new fieldtobesaved(){type = typeof(Transform),fieldname = "localRotation"},
		new fieldtobesaved(){type = typeof(Transform),fieldname = "localScale"},
		new fieldtobesaved(){type = typeof(Rigidbody),fieldname = "mass"},
		new fieldtobesaved(){type = typeof(Rigidbody),fieldname = "isKinematic"},
		new fieldtobesaved(){type = typeof(HingeJoint),fieldname = "UseMotor"},
		new fieldtobesaved(){type = typeof(HingeJoint),fieldname = "Motor"},
		new fieldtobesaved(){type = typeof(midevice),fieldname = "devicename"},
		new fieldtobesaved(){type = typeof(misubdevice),fieldname = "subdevicename"},
		new fieldtobesaved(){type = typeof(MeshRenderer),fieldname = "materials"},
		new fieldtobesaved(){type = typeof(MeshFilter),fieldname = "Mesh"},
		new fieldtobesaved(){type = typeof(msubsystem),fieldname = "Visibility"},
		new fieldtobesaved(){type = typeof(subledonecolor),fieldname = "ledcolor"},
		new fieldtobesaved(){type = typeof(midevice),fieldname = "catname"},
	};

	/// <summary>
	/// Members of these types are skipped in both directions.
	/// </summary>
	static private System.Type[] nottobesaved = new System.Type[]
	{
		typeof(Shader),
	};

	/// <summary>
	/// Used only when reading properties. It must reject no name that canbeserializedw accepts, or
	/// a stored value would be left unread and the rest of the stream misread.
	/// </summary>
	static private bool canbeserializedr(System.Type T,string Name)
	{
		if(Name=="hideFlags" || Name=="uv1") return false;
		for(int a=0;a<nottobesaved.Length;a++)
		{
			if(nottobesaved[a]==T) return false;
		}
		return true;
	}
	/// <summary>
	/// Names excluded when writing, and when reading fields. This must include every name that
	/// canbeserializedr rejects.
	/// </summary>
	static private bool canbeserializedw(System.Type T,string Name)
	{
		if(Name=="whiteTexture" || Name=="blackTexture" || Name=="enableInstancing" | Name=="renderQueue" || Name=="indexFormat" || Name=="hideFlags" || Name=="colors" || Name=="colors32" || Name=="uv1" || Name=="uv3" || Name=="uv4"|| Name=="uv5"|| Name=="uv6"|| Name=="uv7"|| Name=="uv8"|| Name=="mainTextureOffset" || Name=="mainTextureScale" ) return false;
		if(Name=="doubleSidedGI") return false;
		for(int a=0;a<nottobesaved.Length;a++)
		{
			if(nottobesaved[a]==T) return false;
		}
		return true;
	}

	private static int wpos = 0;
	private static int rpos = 0;
	private static byte[] RBUFF;
	private static byte[] BUFF;

	/// <summary>
	/// A type's position is its id in the file, and 0x80 plus the position is the id of an array of
	/// it. Reordering this table changes the format.
	/// </summary>
	static System.Type[] serializabletypes = new System.Type[] // all the types we can serialize, start with arrays of those types
		{
			typeof(string), // 0 can be array (128)
			typeof(int), // 1
			typeof(bool), // 2
			typeof(float), // 3, can be array (1024)
			typeof(Color32), // 4, can be array (2048)
			typeof(byte) // 5, can be array (4096)
		};

	static private object vardeserialize(ref System.Type gettype)
	{
		object O = _vardeserialize(ref gettype);

		try
		{
			if (O != null) O.ToString();
		}
		catch (Exception e)
		{
			e.ToString();
		}

		return O;
	}



	static private object _vardeserialize(ref System.Type gettype)
	{
		// 0xFE opens an object record. It cannot clash with a plain value id (0-4, 0x80-0x85, or
		// 255 for null).
		if (RBUFF[rpos] == 0xFE)
		{
			rpos += 1;
			string s = (string)deserialize(); // read type
			System.Type T = typefromstring(s);

			System.Type b = T.BaseType;



			gettype = T;
			if (b == typeof(Array)) // array serialization
			{
				// Array do not have a default constructor, so object creation is complicated:

				int size;
				object O2 = deserialize(); // read size
				// An empty array stores only its length, so nothing more is read for it.
				if ((O2 == null)) return null;
				size = (int)O2;

				System.Type T2 = T.GetElementType();
				System.Array A = Array.CreateInstance(T2, size);
				if (A.Length > 0)
				{
					if (T2 == typeof(Vector3))
					{
						unsafe
						{
							fixed (Vector3* Out = (Vector3[])A)
							{
								float[] V = new float[A.Length * 3];
								V = (float[])deserialize();
								for (int i = 0; i < A.Length; i++)
								{
									Out[i].x = V[i * 3];
									Out[i].y = V[i * 3 + 1];
									Out[i].z = V[i * 3 + 2];
								}
							}
						}
					}
					else if (T2 == typeof(Vector2))
					{
						unsafe
						{
							fixed (Vector2* Out = (Vector2[])A)
							{
								float[] V = new float[A.Length * 2];
								V = (float[])deserialize();
								for (int i = 0; i < A.Length; i++)
								{
									Out[i].x = V[i * 2];
									Out[i].y = V[i * 2 + 1];
								}
							}
						}
					}
					else if (T2 == typeof(Vector4))
					{
						unsafe
						{
							fixed (Vector4* Out = (Vector4[])A)
							{
								float[] V = new float[A.Length * 4];
								V = (float[])deserialize();
								for (int i = 0; i < A.Length; i++)
								{
									Out[i].x = V[i * 4];
									Out[i].y = V[i * 4 + 1];
									Out[i].z = V[i * 4 + 2];
									Out[i].w = V[i * 4 + 3];
								}
							}
						}
					}
					else if (T2 == typeof(Color))
					{
						unsafe
						{
							fixed (Color* Out = (Color[])A)
							{
								float[] V = new float[A.Length * 4];
								V = (float[])deserialize();
								for (int i = 0; i < A.Length; i++)
								{
									Out[i].r = V[i * 4];
									Out[i].g = V[i * 4 + 1];
									Out[i].b = V[i * 4 + 2];
									Out[i].a = V[i * 4 + 3];
								}
							}
						}
					}
					else if (T2 == typeof(Color32))
					{
						return null;
					}
					else
					{
						for (int i = 0; i < size; i++)
						{
							System.Type NT = null;
							object EO = vardeserialize(ref NT); // as objects can not be transmitted to this method as Vector3 with a Vector3[] instance (value does no return), we read using vardeserialize
							A.SetValue(EO, i);
						}
					}
				}
				return A;
			}

			object O = null;
			if (T == typeof(Material)) O = new Material(UnityEngine.Shader.Find("Standard")); // the shader is mandatory

			else
			{
				try
				{
					O = Activator.CreateInstance(T);

					if (T == typeof(Mesh)) ((Mesh)O).indexFormat = UnityEngine.Rendering.IndexFormat.UInt32; // can only be set before SetVertices
				}
				catch (Exception e)
				{
					e.ToString();
				}
			}
			int count = (int)deserialize(); // number of members
			for (int K = 0; K < count; K++)
			{
				System.Type NT = null;
				string SS = (string)deserialize(); // member name

				// DeclaredOnly means inherited fields are neither written nor restored. The flags
				// must stay identical to the writer's, or the member names will not be found.
				FieldInfo[] fi = T.GetFields(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly); // member type for this name
				// Types with no declared instance fields are restored through their public
				// properties, as the writer stored them.
				if (fi.Length == 0) // Texture2D has no field, switch to properties
				{
					bool found = false;
					PropertyInfo[] pis = T.GetProperties();
					// The texture record is width, height, then Color32 pixels, with O replaced by
					// a new Texture2D. Apply is needed for SetPixels32 to reach the texture used
					// for rendering.
					if (T == typeof(Texture)) // texture2d serialized as width,height,pixels array
					{
						int sx = (int)deserialize(); // member type for this name
						int sy = (int)deserialize(); // member type for this name
						O = new Texture2D(sx, sy);

						Color32[] c = (Color32[])deserialize();
						((Texture2D)O).SetPixels32(c);
						((Texture2D)O).Apply();
					}
					else
					{
						for (int j = 0; j < pis.Length; j++)
						{
							if (SS == pis[j].Name)
							{
								found = true;
								System.Type tb = pis[j].PropertyType.BaseType;
								System.Type t = O.GetType();
								System.Type tels = pis[j].PropertyType.GetElementType();

								if ((tb == typeof(Array)) && (tels == typeof(int)) && (t == typeof(Mesh))) // only specifield class
								{
									// The loop count comes from the mesh being built, so
									// subMeshCount must already have been restored by an earlier
									// member. The writer writes one entry per submesh: an index
									// count, then the indices only when the count is non-zero.
									int submeshcount = ((Mesh)O).subMeshCount;
									for (int iii = 0; iii < submeshcount; iii++)
									{
										int l = (int)deserialize(); // member type for this name
										if (l > 0)
										{
											int[] a = new int[l];
											a = (int[])deserialize();
											// More than 65535 vertices cannot be addressed with
											// 16-bit indices; for example, 70000 vertices needs
											// UInt32.
											if (((Mesh)O).vertexCount > 65535) ((Mesh)O).indexFormat = UnityEngine.Rendering.IndexFormat.UInt32;
											((Mesh)O).SetTriangles(a, iii);
										}
									}
								}
								else if (pis[j].CanRead && pis[j].CanWrite && canbeserializedr(pis[j].PropertyType, pis[j].Name))
								{
									System.Type tt = null;
									object OO = vardeserialize(ref tt); // member type for this name
									// The value is consumed either way, and is assigned only when
									// its stored type matches the property type exactly.
									if (pis[j].PropertyType == tt)
									{
										try
										{
											if ((OO != null) && (O != null))
											{
												pis[j].SetValue(O, OO);
											}
										}
										catch (Exception e)
										{
											e.ToString();
										}
									}
								}
							}
						}
						if (found) { }
						else Debug.LogError("PROPERTY NOT FOUND:" + SS);

					}
					if (T == typeof(Material))
					{
						// An alpha below 1 switches the Standard material to premultiplied-alpha
						// blending with depth writes off. renderQueue is set here because it is
						// never stored in the file.
						if (((Material)O).color.a != 1.0f)
						{
							((Material)O).SetFloat("_Mode", 3);
							((Material)O).SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.One);
							((Material)O).SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
							((Material)O).SetInt("_ZWrite", 0);
							((Material)O).DisableKeyword("_ALPHATEST_ON");
							((Material)O).DisableKeyword("_ALPHABLEND_ON");
							((Material)O).EnableKeyword("_ALPHAPREMULTIPLY_ON");
							((Material)O).renderQueue = 3000;
						}
					}
				}
				for (int j = 0; j < fi.Length; j++)
				{
					if (SS == fi[j].Name)
					{
						if (canbeserializedw(fi[j].FieldType, fi[j].Name))
						{
							System.Type t = null;
							object P = vardeserialize(ref t);// member type for this name
							if (fi[j].FieldType != t) Debug.LogError("deserialize error: field type mismatch");
							else fi[j].SetValue(O, P);
						}
					}
				}
			}

			return O;
		}
		object _O = deserialize();
		if (_O != null) gettype = _O.GetType();
		return _O;
	}

	// read 4 bytes from readbuffer.
	public static unsafe int toint32(byte[] numRef, ref int startIndex)
	{
		// The position has already advanced by 4 when the exception is thrown.
		startIndex += 4;
		if (startIndex > numRef.Length) throw new IndexOutOfRangeException("the number runs past the end of the data");
		fixed (byte* p = &numRef[startIndex - 4])
		{
			return *(int*)p;
		}
	}

	// read 4 bytes from readbuffer.
	public static unsafe float tosingle(byte[] numRef, ref int startIndex)
	{
		startIndex += 4;
		if (startIndex > numRef.Length) throw new IndexOutOfRangeException("the number runs past the end of the data");
		fixed (byte* p = &numRef[startIndex - 4])
		{
			return *(float*)p;
		}
	}

	// read 4 bytes from readbuffer.
	public static unsafe Color32 tocolor32(byte[] numRef, ref int startIndex)
	{
		// Byte order r, g, b, a matches fromcolor32 and the Color32 field layout copied by the
		// array helpers, so single values and arrays agree.
		Color32 C = new Color32();
		startIndex += 4;
		fixed (byte* p = &numRef[startIndex - 4])
		{
			C.r = *p;
		}
		fixed (byte* p = &numRef[startIndex - 3])
		{
			C.g = *p;
		}
		fixed (byte* p = &numRef[startIndex - 2])
		{
			C.b = *p;
		}
		fixed (byte* p = &numRef[startIndex - 1])
		{
			C.a = *p;
		}
		return C;
	}


	// write 4 bytes into writebuffer.
	public static unsafe void fromint32(ref byte[] numRef, ref int startIndex, int val)
	{
		fixed (byte* p = &numRef[startIndex])
		{
			*((int*)p) = val;
		}
		startIndex += 4;
	}

	// write 4 bytes * n into writebuffer.
	public static unsafe void fromint32s(ref byte[] numRef, ref int startIndex, int[] vals)
	{
		int n = vals.Length;
		if (n == 0) return; // an empty array has no element 0 to pin
		fixed (byte* p = &numRef[startIndex])
		{
			fixed (int* v = &vals[0])
				UnsafeUtility.MemCpy(p, v, 4 * n);

		}
		startIndex += 4 * n;
	}

	// read 4 bytes * n from readbuffer.
	public static unsafe void toint32s(ref byte[] numRef, ref int startIndex, int[] vals)
	{
		int n = vals.Length;
		if (n == 0) return; // an empty array has no element 0 to pin
		// 4L keeps the sum in long arithmetic: with n of 600 million, 4*n would wrap as an int and
		// pass the check.
		if (startIndex + 4L * n > numRef.Length) throw new IndexOutOfRangeException("the array runs past the end of the data");
		fixed (byte* p = &numRef[startIndex])
		{
			fixed (int* v = &vals[0])
				UnsafeUtility.MemCpy(v, p, 4 * n);

		}
		startIndex += 4 * n;
	}

	// read 4 bytes * n from readbuffer.
	public static unsafe void tocolor32s(ref byte[] numRef, ref int startIndex, Color32[] vals)
	{
		int n = vals.Length;
		if (n == 0) return; // an empty array has no element 0 to pin
		if (startIndex + 4L * n > numRef.Length) throw new IndexOutOfRangeException("the array runs past the end of the data");
		fixed (byte* p = &numRef[startIndex])
		{
			fixed (Color32* v = &vals[0])
				UnsafeUtility.MemCpy(v, p, 4 * n);

		}
		startIndex += 4 * n;
	}

	// read 4 bytes * n from readbuffer.
	public static unsafe void tosingles(ref byte[] numRef, ref int startIndex, float[] vals)
	{
		int n = vals.Length;
		if (n == 0) return; // an empty array has no element 0 to pin
		if (startIndex + 4L * n > numRef.Length) throw new IndexOutOfRangeException("the array runs past the end of the data");
		fixed (byte* p = &numRef[startIndex])
		{
			fixed (float* v = &vals[0])
				UnsafeUtility.MemCpy(v, p, 4 * n);

		}
		startIndex += 4 * n;
	}


	// write 4 bytes * n into writebuffer.
	public static unsafe void fromsingles(ref byte[] numRef, ref int startIndex, float[] vals)
	{
		int n = vals.Length;
		if (n == 0) return; // an empty array has no element 0 to pin
		fixed (byte* p = &numRef[startIndex])
		{
			fixed (float* v = &vals[0])
				UnsafeUtility.MemCpy(p, v, 4 * n);

		}
		startIndex += 4 * n;
	}

	// write 4 bytes * n into writebuffer.
	public static unsafe void fromcolor32s(ref byte[] numRef, ref int startIndex, Color32[] vals)
	{
		int n = vals.Length;
		if (n == 0) return; // an empty array has no element 0 to pin
		fixed (byte* p = &numRef[startIndex])
		{
			fixed (Color32* v = &vals[0])
				UnsafeUtility.MemCpy(p, v, 4 * n);

		}
		startIndex += 4 * n;
	}

	// write from 4 bytes at object memory location into writebuffer.
	public static unsafe void fromsingle(ref byte[] numRef, ref int startIndex, float val)
	{
		fixed (byte* p = &numRef[startIndex])
		{
			*((float*)p) = val;
		}
		startIndex += 4;
	}



	// write from 4 bytes at object memory location into writebuffer.
	public static unsafe void fromcolor32(ref byte[] numRef, ref int startIndex, Color32 val)
	{
		fixed (byte* p = &numRef[startIndex])
		{
			*p = val.r;
		}
		fixed (byte* p = &numRef[startIndex + 1])
		{
			*p = val.g;
		}
		fixed (byte* p = &numRef[startIndex + 2])
		{
			*p = val.b;
		}
		fixed (byte* p = &numRef[startIndex + 3])
		{
			*p = val.a;
		}
		startIndex += 4;
	}

	/// <summary>
	/// Guarantees size free bytes after wpos. The buffer doubles, or grows to the exact need when
	/// doubling is short. For example, 8192 with wpos 8000 and size 500 becomes 16384; with size
	/// 20000 it becomes 28000.
	/// </summary>
	private static void resizebuff(int size)
	{
		if (BUFF.Length < wpos + size) // resize buffer
		{
			int ni = BUFF.Length * 2;
			if (ni < wpos + size) ni = wpos + size; // if buffer too small double it for performance
			Array.Resize<byte>(ref BUFF, ni);
		}
	}


	/// <summary>
	/// Returns 0x80+t for an array of a table type, or t for a simple type. A lone byte (t 5) gets
	/// no id and goes through the object path. For example, float[] gives 0x83 and Color32 gives 4.
	/// </summary>
	static private int serializetype(System.Type T)
	{
		System.Type b = T.BaseType;

		if (b == typeof(Array))
		{
			System.Type E = T.GetElementType();
			for (int t = 0; t < serializabletypes.Length; t++)
			{
				if (E == serializabletypes[t]) return (byte)(0x80 + t);
			}
			return (-1);
		}

		for (int t = 0; t < serializabletypes.Length; t++)
		{
			if ((T == serializabletypes[t]) && (t != 5)) return (byte)(t);// simple case: simple type + byte arrays
		}
		return -1;

	}

	static private object deserialize()
	{
		byte bt = RBUFF[rpos++];
		if (bt == 255) return null; // special size for null object


		/* arrays of simple types */
		if (bt >= 0x80)
		{
			// Every array carries the size word. For int, float and Color32 arrays it is a byte
			// count, so a size word of 12 means 3 elements. String arrays skip it and read their
			// own element count next.
			int length = toint32(RBUFF, ref rpos);
			switch (bt) // deriving from simple types
			{
				case 0x80: // string[]
					{
						int n = toint32(RBUFF, ref rpos);
						Array AR = Array.CreateInstance(typeof(string), n);
						for (int i = 0; i < n; i++)
						{
							int stringlength = toint32(RBUFF, ref rpos);
							String S = "";
							for (int j = 0; j < stringlength; j++)
							{
								S += BitConverter.ToChar(RBUFF, rpos).ToString();
								rpos += 2;
							}
							AR.SetValue(S, i);
						}
						return AR;
					}
				case 0x81: // int[]
					{
						Array AR = Array.CreateInstance(typeof(int), length / 4);
						toint32s(ref RBUFF, ref rpos, (int[])AR);
						return AR;
					}
				case 0x83: // float[]
					{
						Array AR = Array.CreateInstance(typeof(float), length / 4);
						tosingles(ref RBUFF, ref rpos, (float[])AR);
						return AR;
					}
				case 0x84: // Color32[]
					{
						Array AR = Array.CreateInstance(typeof(Color32), length / 4);
						tocolor32s(ref RBUFF, ref rpos, (Color32[])AR);
						return AR;
					}
				case 0x85: // byte[]
					{
						Array AR = Array.CreateInstance(typeof(byte), length);
						Array.Copy(RBUFF, rpos, AR, 0, length);
						rpos += length;
						return AR;
					}
				default:
					break;
			}
		}
		switch (bt) // simple serialized types
			{
				case 0: // string
					{
						int length = toint32(RBUFF, ref rpos);
						String S = "";
						for (int i = 0; i < length; i++)
						{
							S += BitConverter.ToChar(RBUFF, rpos).ToString();
							rpos += 2;
						}
						return S;
					}
				case 1: // int
					{
						return toint32(RBUFF, ref rpos);
					}
				case 2: // bool
					{
						// Any non-zero byte reads as true.
						byte B = RBUFF[rpos++];
						if (B == 0) return false;
						return true;
					}
				case 3: // float
					{
						return tosingle(RBUFF, ref rpos);
					}
				case 4: // Color32:
					{
						return tocolor32(RBUFF, ref rpos);
					}
				default:
					// An unknown id consumes only the id byte.
					Debug.LogError("undeseriualizable type found: " + bt.ToString());
					return null;
			}
	}

	/// <summary>
	/// Plain value layout: one id byte, then the payload in native byte order. For example, 5 gives
	/// 01 05 00 00 00 on a little-endian machine, and "ab" gives 00, length 2, then two 2-byte
	/// chars: 9 bytes in all. Array layout: id byte, a 4-byte size word, then the elements;
	/// float[3] gives 83, 12, then 12 bytes, which is 17 bytes.
	/// </summary>
	static private void serialize(object O)
	{
		int ss; // size in buffer

		if (O == null)
		{
			resizebuff(1);
			BUFF[wpos++] = 255; // special size for null object
			return;
		}

		System.Type T = O.GetType();
		int id = serializetype(T);
		if (id == -1)
		{
			Debug.LogError("unserializable type found");
			return;
		}


		ss = 0;
		if (id == 0)
		{
			ss = (((string)(O)).Length) * 2;
		}
		else if (id >= 0x80)
		{
			System.Type E = T.GetElementType();

			ss = 0;
			try
			{
				// For example, Color32[10] gives 40. Element types that Marshal.SizeOf rejects
				// fall back to 0.
				ss = Marshal.SizeOf(E) * ((Array)O).Length;
			}
			catch (Exception e)
			{
				e.ToString();
				ss = 0;
			}
			// Reserves the id byte, the size word and the payload at once, because the from*
			// helpers below do no bounds checks.
			resizebuff(ss + 1 + 4);
			BUFF[wpos++] = (byte)id; // type ID
			fromint32(ref BUFF, ref wpos, ss);
			switch (id)
			{
				case 0x80: // string[]
					int n = ((Array)O).Length;
					resizebuff(4);
					fromint32(ref BUFF, ref wpos, n);
					for (int i = 0; i < n; i++)
					{
						int stringlength = ((string[])O)[i].Length;
						resizebuff(4);
						fromint32(ref BUFF, ref wpos, stringlength);
						resizebuff(stringlength * 2);
						for (int j = 0; j < stringlength; j++)
						{
							Array.Copy(BitConverter.GetBytes(((string[])O)[i][j]), 0, BUFF, wpos, 2); // 16 bit char
							wpos += 2;
						}
					}
					return;
				case 0x81: // int[]
					fromint32s(ref BUFF, ref wpos, (int[])O);
					return;
				case 0x83: // float[]
					fromsingles(ref BUFF, ref wpos, (float[])O);
					return;
				case 0x84: // Color32[]
					fromcolor32s(ref BUFF, ref wpos, (Color32[])O);
					return;
				case 0x85: // bytes[]
					Array.Copy((byte[])O, 0, BUFF, wpos, ss);
					wpos += ss;
					return;
				default:
					Debug.LogError("unsupported array of type");
					return;
			}
		}
		else
		{
			try
			{
				ss = Marshal.SizeOf(O);
			}
			catch (Exception e)
			{
				e.ToString();
			}
		}
		// Reserves the id byte plus the fixed payload; for an int, Marshal.SizeOf gives 4, so 5
		// bytes. For a string, ss covers only the chars; its 4-byte length is reserved separately
		// below.
		if (BUFF.Length < wpos + ss + 1) // resize buffer
		{
			int ni = BUFF.Length * 2;
			if (ni < wpos + ss) ni = wpos + ss;
			Array.Resize<byte>(ref BUFF, ni);
		}
		resizebuff(1);
		BUFF[wpos++] = (byte)id; // type ID



		switch (id) // copy simple objects
		{
			case 0:
				int length = ((string)(O)).Length;
				resizebuff(4);
				fromint32(ref BUFF, ref wpos, length);
				resizebuff(length * 2);
				for (int i = 0; i < length; i++)
				{
					Array.Copy(BitConverter.GetBytes(((string)(O))[i]), 0, BUFF, wpos, 2); // 16 bit char
					wpos += 2;
				}
				break;
			case 1:
				fromint32(ref BUFF, ref wpos, (int)(O));
				break;
			case 2:
				BUFF[wpos++] = (((bool)(O)) ? (byte)1 : (byte)0);
				break;
			case 3:
				fromsingle(ref BUFF, ref wpos, (float)(O));
				break;
			case 4:
				fromcolor32(ref BUFF, ref wpos, (Color32)(O));
				break;
			default:
				Debug.LogError("unsupported type");
				break;
		}
	}

	//some classes can be serialized like Mesh, Material or Texture2D, and all classes that do not have field => this is handled in serialize recursbile
	static private int varserialize(object VAL, System.Type T)
	{
		if (verbose != 0) Debug.Log("save (wpos=" + wpos.ToString() + ") (Type=" + T.ToString() + ")"); 
		canbeserializedw(T, ""); // this line is just to verify that a class is not missing in data base
		System.Type b = T.BaseType;

		System.Type C = T;

		if ((VAL == null))
		{
			serialize(null);
			return 0;
		}
		// Simple values carry only their type id, with no 0xFE marker or type name.
		if (serializetype(C) >= 0)
		{
			serialize(VAL);
			return 0;
		}

		// else

		resizebuff(1);
		BUFF[wpos++] = 0xFE; // type ID for non simple objects

		// On load this name must resolve to a type listed in tclass.
		serialize(C.AssemblyQualifiedName);

		if (b == typeof(Array)) // array serialization
		{
			Array A = (Array)(VAL);
			serialize(A.Length);
			if (A.Length > 0)
			{
				System.Type E = C.GetElementType();
				// Vector arrays are flattened into one float[]; for example, 2 Vector3s become x0,
				// y0, z0, x1, y1, z1, with a size word of 24.
				if (E == typeof(Vector3))
				{
					unsafe
					{
						fixed (Vector3* In = (Vector3[])A)
						{
							float[] V = new float[A.Length * 3];
							for (int i = 0; i < A.Length; i++)
							{
								V[i * 3] = In[i].x;
								V[i * 3 + 1] = In[i].y;
								V[i * 3 + 2] = In[i].z;
							}
							serialize(V);
						}
					}
				}
				else if (E == typeof(Vector2))
				{
					unsafe
					{
						fixed (Vector2* In = (Vector2[])A)
						{
							float[] V = new float[A.Length * 2];
							for (int i = 0; i < A.Length; i++)
							{
								V[i * 2] = In[i].x;
								V[i * 2 + 1] = In[i].y;
							}
							serialize(V);
						}
					}
				}
				else if (E == typeof(Vector4))
				{
					unsafe
					{
						fixed (Vector4* In = (Vector4[])A)
						{
							float[] V = new float[A.Length * 4];
							for (int i = 0; i < A.Length; i++)
							{
								V[i * 4] = In[i].x;
								V[i * 4 + 1] = In[i].y;
								V[i * 4 + 2] = In[i].z;
								V[i * 4 + 3] = In[i].w;
							}
							serialize(V);
						}
					}
				}
				else if (E == typeof(Color))
				{
					unsafe
					{
						fixed (Color* In = (Color[])A)
						{
							float[] V = new float[A.Length * 4];
							for (int i = 0; i < A.Length; i++)
							{
								V[i * 4] = In[i].r;
								V[i * 4 + 1] = In[i].g;
								V[i * 4 + 2] = In[i].b;
								V[i * 4 + 3] = In[i].a;
							}
							serialize(V);
						}
					}
				}
				else if (E == typeof(Color32))
				{
					unsafe
					{
						fixed (Color32* In = (Color32[])A)
						{
							byte[] V = new byte[A.Length * 4];
							for (int i = 0; i < A.Length; i++)
							{
								V[i * 4] = In[i].r;
								V[i * 4 + 1] = In[i].g;
								V[i * 4 + 2] = In[i].b;
								V[i * 4 + 3] = In[i].a;
							}
							serialize(V);
						}
					}
				}
				else
				{
					System.Type elementtype = C.GetElementType();
					for (int i = 0; i < A.Length; i++)
					{
						varserialize(A.GetValue(i), elementtype); // array base save method doesn't include type
					}
				}
			}
			else
			{
				System.Type elementtype = C.GetElementType();
				for (int i = 0; i < A.Length; i++)
				{
					varserialize(A.GetValue(i), elementtype); // array base save method doesn't include type
				}
			}
			return 1;
		}
	#region special case
		int count;
		// member
		FieldInfo[] fields = VAL.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
		count = 0;
		for (int i = 0; i < fields.Length; i++)
		{
			if (canbeserializedw(fields[i].FieldType, fields[i].Name)) count += 1;
		}


		if (fields.Length == 0)
		{
			PropertyInfo[] pis = VAL.GetType().GetProperties();
			for (int i = 0; i < pis.Length; i++)
			{
				System.Type tb = pis[i].PropertyType.BaseType;
				System.Type t = VAL.GetType();
				System.Type tels = pis[i].PropertyType.GetElementType();

				if (tb == typeof(Texture)) // tex2d initialization can only be done in a texture property which cause bugs sometimes, so we have to 
				{
					if (canbeserializedw(pis[i].PropertyType, pis[i].Name)) count += 1;
				}
				else if ((tb == typeof(Array)) && (tels == typeof(int)) && (t == typeof(Mesh))) count += 1; // only specifield class
				else if (pis[i].CanRead && pis[i].CanWrite && canbeserializedw(pis[i].PropertyType, pis[i].Name) && (t != typeof(Texture2D))) count += 1;
			}
		}
		// This count must equal the name/value records written below, so the first pass above uses
		// the same conditions as the writing pass; a mismatch shifts every later read.
		serialize(count);


		for (int i = 0; i < fields.Length; i++)
		{
			if (canbeserializedw(fields[i].FieldType, fields[i].Name))
			{
				serialize(fields[i].Name);
				varserialize(fields[i].GetValue(VAL), fields[i].FieldType);
			}
		}


		//member
		if (fields.Length == 0)
		{
			PropertyInfo[] pis = VAL.GetType().GetProperties();
			for (int i = 0; i < pis.Length; i++)
			{
				System.Type tb = pis[i].PropertyType.BaseType;

				System.Type t = VAL.GetType();
				System.Type tels = pis[i].PropertyType.GetElementType();

				if (tb == typeof(Texture)) // tex2d initialization is ignored so we have to encod this into the group list otherwise tex2d setpixel won't work
				{
					if (canbeserializedw(pis[i].PropertyType, pis[i].Name))
					{
						int x = ((Texture)(VAL)).width;
						int y = ((Texture)(VAL)).height;
						serialize(pis[i].Name); // member name
						serialize(x);
						serialize(y);
						// The pixels and size come from the object itself, in the order width,
						// height, pixels, which is what the reader at the texture record expects.
						serialize(((Texture2D)VAL).GetPixels32());
					}
				}
				else if ((tb == typeof(Array)) && (tels == typeof(int)) && (t == typeof(Mesh))) // only specifield class
				{
					{
						serialize(pis[i].Name);
						// For each submesh this writes the index count, then the indices only when
						// non-zero. For example, 2 submeshes with 6 and 0 indices give int 6,
						// int[6], int 0.
						int submeshcount = ((Mesh)(VAL)).subMeshCount;
						for (int ii = 0; ii < submeshcount; ii++)
						{
							int[] a = ((Mesh)(VAL)).GetTriangles(ii);
							serialize(a.Length);
							if (a.Length != 0) serialize(a);
						}
					}
				}
				else if (pis[i].CanRead && pis[i].CanWrite && canbeserializedw(pis[i].PropertyType, pis[i].Name) && (t != typeof(Texture2D)))
				{
					serialize(pis[i].Name);
					varserialize(pis[i].GetValue(VAL), pis[i].PropertyType);
				}
			}
		}
	#endregion
		return 1;
	}

	static private int onecomponenttobytes(Component C, fieldtobesaved[] _fieldstobesaved)
	{
		PropertyInfo[] pis = C.GetType().GetProperties();
		FieldInfo[] fields = C.GetType().GetFields();

		// The count written next must equal the (index, value) pairs written below, so this pass
		// applies the same name, exact type, null and exclusion tests. Record order does not
		// matter because the reader resolves each record by its index.
		int count = 0;

		for (int i = 0; i < fields.Length; i++)
		{
			String S = fields[i].Name;
			for (int j = 0; j < _fieldstobesaved.Length; j++)
			{
				if (_fieldstobesaved[j].fieldname.Equals(S, StringComparison.OrdinalIgnoreCase) && (_fieldstobesaved[j].type == fields[i].ReflectedType))
				{
					if ((fields[i].GetValue(C) == null) || !canbeserializedw(fields[i].FieldType, fields[i].Name)) break; // as written below
					count++;
					break;
				}
			}
		}

		for (int i = 0; i < pis.Length; i++)
		{
			String S = pis[i].Name;
			for (int j = 0; j < _fieldstobesaved.Length; j++)
			{
				if (_fieldstobesaved[j].fieldname.Equals(S, StringComparison.OrdinalIgnoreCase) && (_fieldstobesaved[j].type == pis[i].ReflectedType))
				{
					if ((pis[i].GetValue(C) == null) || !canbeserializedw(pis[i].PropertyType, pis[i].Name)) break; // as written below
					count++;
					break;
				}
			}
		}

		serialize(count); // total number of serialized members

		for (int i = 0; i < pis.Length; i++)
		{
			String S = pis[i].Name;
			int j;
			for (j = 0; j < _fieldstobesaved.Length; j++)
			{
				if (_fieldstobesaved[j].fieldname.Equals(S, StringComparison.OrdinalIgnoreCase) && (_fieldstobesaved[j].type == pis[i].ReflectedType)) break;
			}
			if (j < _fieldstobesaved.Length)
			{
				object val = pis[i].GetValue(C);
				if (val != null)
				{
					if ((canbeserializedw(pis[i].PropertyType, pis[i].Name)))
					{
						serialize(j);
						varserialize(val, pis[i].PropertyType);
					}
				}
			}
		}

		for (int i = 0; i < fields.Length; i++)
		{
			String S = fields[i].Name;
			int j = 0;
			for (; j < _fieldstobesaved.Length; j++)
			{
				if (_fieldstobesaved[j].fieldname.Equals(S, StringComparison.OrdinalIgnoreCase) && (_fieldstobesaved[j].type == fields[i].ReflectedType)) break;
			}
			if (j < _fieldstobesaved.Length)
			{
				object val = fields[i].GetValue(C);
				if (val != null)
				{
					if (canbeserializedw(fields[i].FieldType, fields[i].Name))
					{
						serialize(j);
						varserialize(val, fields[i].FieldType);
					}
				}
			}
		}
		return 0;
	}

	static private int oneobjecttobytes(int parent, GameObject o, fieldtobesaved[] _fieldstobesaved, System.Type[] _componentstobesaved)
	{
		
		// Objects without msubsystem store an empty internalname, which the reader treats as
		// having no prefab.
		msubsystem ms = o.GetComponent<msubsystem>();

		serialize(parent);
		string internalname = "";
		if (ms) internalname = ms.internalname;
		serialize(internalname);




		PropertyInfo[] pis = o.GetType().GetProperties();
		int count = 0;
		for (int i = 0; i < pis.Length; i++)
		{
			String S = pis[i].Name;
			for (int j = 0; j < _fieldstobesaved.Length; j++)
			{
				if (_fieldstobesaved[j].fieldname.Equals(S, StringComparison.OrdinalIgnoreCase) && (_fieldstobesaved[j].type == pis[i].ReflectedType))
				{
					if (!canbeserializedw(pis[i].PropertyType, pis[i].Name)) break;
					count++;
					break;
				}
			}
		}
		serialize(count);


		for (int i = 0; i < pis.Length; i++)
		{
			String S = pis[i].Name;
			int j = 0;
			for (; j < _fieldstobesaved.Length; j++)
			{
				if (_fieldstobesaved[j].fieldname.Equals(S, StringComparison.OrdinalIgnoreCase) && (_fieldstobesaved[j].type == pis[i].ReflectedType)) break;
			}

			if (j < fieldstobesaved.Length)
			{
				object val = pis[i].GetValue(o);
				if (val != null)
				{
					if (canbeserializedw(pis[i].PropertyType, pis[i].Name))
					{
						serialize(j);
						varserialize(val, pis[i].PropertyType);
					}
				}
				else Debug.LogError("can't serialize propery: " + S);
			}
		}


		//members
		int parentint;
		int childcount;
		int total = 0;
		for (int i = 0; i < _componentstobesaved.Length; i++)
		{
			Component[] comps = o.GetComponents(_componentstobesaved[i]);
			total += comps.Length;
		}
		serialize(total);
		for (int i = 0; i < _componentstobesaved.Length; i++)
		{
			Component[] comps = o.GetComponents(_componentstobesaved[i]);
			if (comps.Length != 0)
			{
				// Type.ToString gives the namespace-qualified name. Any type in a landsdef list
				// must appear in tclass, or it will not resolve on load.
				serialize(_componentstobesaved[i].ToString());
				serialize(comps.Length);
				for (int j = 0; j < comps.Length; j++)
				{
					onecomponenttobytes(comps[j], _fieldstobesaved);
				}
			}
		}

		// Objects are numbered in the order their records begin, parent before children, which is
		// the order the reader adds them to lobjs. A child's parent number therefore always refers
		// to an object that has already been loaded.
		parentint = osavepos;
		osavepos = osavepos + 1;
		childcount = o.transform.childCount;
		serialize(childcount);
		for (int i = 0; i < childcount; i++)
		{
			GameObject o2 = o.transform.GetChild(i).gameObject;
			landsdef ld = o2.GetComponent<landsdef>();

			// A child with a landsdef uses its own component list; otherwise it uses the default
			// list. The field table is passed down unchanged.
			oneobjecttobytes(parentint, o2, _fieldstobesaved, (ld == null) ? (componentstobesaved) : (ld.componentstobesaved));
		}
		return 0;
	}

	static private int osavepos = 0;
	static private int oloadpos = 0;
	static private int bytestoonecomponent(ref Component COMP)
	{
		PropertyInfo[] pis = COMP.GetType().GetProperties();
		int numberofmembers = (int)deserialize(); // total number of members
		for (int m = 0; m < numberofmembers; m++)
		{
			int j = (int)deserialize();
			int i = 0;
			for (; i < pis.Length; i++)
			{
				if (fieldstobesaved[j].fieldname.Equals(pis[i].Name, StringComparison.OrdinalIgnoreCase) && (fieldstobesaved[j].type == pis[i].ReflectedType)) break;
			}

			if (i == pis.Length)
			{
				FieldInfo[] fields = COMP.GetType().GetFields();
				int j2 = 0;
				for (; j2 < fields.Length; j2++)
				{
					if (fieldstobesaved[j].fieldname.Equals(fields[j2].Name, StringComparison.OrdinalIgnoreCase) && (fieldstobesaved[j].type == fields[j2].ReflectedType)) break;
				}
				if (j2 == fields.Length) { Debug.LogError("deserialize error, can't find property: " + fieldstobesaved[j].fieldname); }
				else
				{
					System.Type rT = null;
					object V = vardeserialize(ref rT);
					if (rT != fields[j2].FieldType) Debug.LogError("deserialize error, property type mismatch: " + fieldstobesaved[j].fieldname);
					else fields[j2].SetValue(COMP, V);
				}
			}
			else
			{
				System.Type rT = null;
				object NewVal = vardeserialize(ref rT);
				if (rT != pis[i].PropertyType) Debug.LogError("deserialize error, property type mismatch: " + fieldstobesaved[j].fieldname);
				else pis[i].SetValue(COMP, NewVal);
			}

		}
		return 0;
	}

	static private GameObject bytestooneobject(ref List<GameObject> objs, talsaromain MM=null)
	{
		GameObject O = null;
		int parent = (int)deserialize();
		string internalname = (string)deserialize();


		if (MM != null)
		{
			if (internalname != "")
			{
				for (int i = 0; i < MM.msubprefabs.Length; i++)
				{
					msubsystem ms = MM.msubprefabs[i].GetComponent<msubsystem>();
					if (ms)
					{
						if (ms.internalname == internalname)
						{
							O = Instantiate(MM.msubprefabs[i]);
							break;
						}
					}
				}
			}
		}
		else
		{
			if (internalname != "")
			{
				RTPrefab Prefab = null;
				for (int i = 0; i < RTPrefabLibDb.Get.NumLibs; i++)
				{
					// _LibIndex is left at the library where the search stopped.
					RTPrefabLibDb.Get._LibIndex = i;
					for (int j = 0; j < RTPrefabLibDb.Get.Lib.NumPrefabs; j++)
					{
						Prefab = RTPrefabLibDb.Get.Lib.GetPrefab(j);
						msubsystem ms = Prefab.UnityPrefab.GetComponent<msubsystem>();
						if (ms)
						{
							if (ms.internalname == internalname)
							{
								// Ends the outer loop once the inner break has been taken.
								i = RTPrefabLibDb.Get.NumLibs; // break external loop
								O = Instantiate(Prefab.UnityPrefab);
								break;
							}
						}
					}
				}
			}
		}
		// Used when no prefab matches or there is no name; the stored properties and components
		// then fill the object in.
		if (O == null) O = new GameObject();

		objs.Add(O);

		// -1 marks a root. Any other value indexes lobjs, which only holds objects read earlier.
		if (parent != -1)
		{
			if (parent >= lobjs.Count) Debug.LogError("deserialize: invalid GameObject parent id");
			else O.transform.SetParent(lobjs[parent].transform); // parent is already imported
		}
		lobjs.Add(O); // save uid

		PropertyInfo[] pis = O.GetType().GetProperties();
		int numberofgroups = (int)deserialize();
		for (int k = 0; k < numberofgroups; k++)
		{
			int j = (int)deserialize();
			int i = 0;
			for (; i < pis.Length; i++)
			{
				if (fieldstobesaved[j].fieldname.Equals(pis[i].Name, StringComparison.OrdinalIgnoreCase) && (fieldstobesaved[j].type == pis[i].ReflectedType)) break;
			}
			if (i == pis.Length) { Debug.LogError("deserialize error, can't find property: " + fieldstobesaved[j].fieldname); }
			else
			{
				System.Type rT = null;
				object V = vardeserialize(ref rT);
				if (rT != pis[i].PropertyType) Debug.LogError("deserialize error, property type mismatch: " + fieldstobesaved[j].fieldname);
				else pis[i].SetValue(O, V);
			}
		}



		int total = (int)deserialize();
		// total counts components, not groups. For example, one Transform and two HingeJoints give
		// total 3 in two groups; i steps 0, 1, 3 and the loop ends.
		for (int i = 0; i < total; i++)
		{
			System.Type CompT = typefromstring((string)deserialize()); // component type name to type
			int numberofcomponents = (int)deserialize();
			for (int j = 0; j < numberofcomponents; j++)
			{
				Component[] COMPS = O.GetComponents(CompT);
				// Reuses components a prefab already has, such as Transform, before adding new
				// ones.
				Component COMP = (j < COMPS.Length) ? COMPS[j] : null; // the j-th of its type, added when missing
				if (COMP == null)
				{
					COMP = O.AddComponent(CompT);
					if (COMP == null) Debug.LogError("Deserialize unknown class");
				}
				bytestoonecomponent(ref COMP);
			}
			i += numberofcomponents - 1; // total counts the components, in groups per type
		}





		int childcount;
		childcount = (int)deserialize();
		// childs
		for (int i = 0; i < childcount; i++)
		{
			bytestooneobject(ref objs, MM);
		}
		oloadpos++;

		return O;
	}


	static public List<GameObject> bytestoobjects(byte[] B, talsaromain MM = null)
	{
		int prevtick = Environment.TickCount;
		// Numbering restarts at 0 for each load, matching the osavepos reset when saving.
		lobjs = new List<GameObject>();
		oloadpos = 0;
		List<GameObject> objs = new List<GameObject>();
		// Static read state is shared, so loads and saves must not overlap.
		rpos = 0; // reset deserialization read position (pointer in read buffer)
		RBUFF = B; // global because of heavy call and recursive (out optional only availble for simple argument)
		String S = deserialize() as string; // header
		// A wrong header returns null before any object is created.
		if (S != "*Quatato") { return null; }
		int version = (int)(deserialize());
		int childrencounting = (int)(deserialize()); // childrencounting
		for (int i = 0; i < childrencounting; i++)
		{
			bytestooneobject(ref objs, MM);
		}

		RBUFF = null; // release ref
		Debug.Log("Load: " + rpos.ToString() + " bytes read in " + (Environment.TickCount - prevtick).ToString() + " ms");
		// clean up asset miniconsole prefabs
		if (objs.Count > 0)
		{
			bool found = false;
			// Destroy is deferred, so childCount and the indices stay valid during the loop. Only
			// the first "miniconsolepanel" under the first object is kept.
			for (int i = 0; i < objs[0].transform.childCount; i++)
			{
				if (objs[0].transform.GetChild(i).gameObject.name == "miniconsolepanel")
				{
					if (found) Destroy(objs[0].transform.GetChild(i).gameObject);
					else found = true;
				}
			}
		}
		return objs;
	}

	static private int fileversion = 100;


	static public byte[] objectstobytes(List<GameObject> objs)
	{
		int prevtick = Environment.TickCount;
		wpos = 0; // reset serialisation write position (pointer in write buffer)
		BUFF = new byte[8192]; // global because recursive
		osavepos = 0;
		// The header is 31 bytes: the 8-char string (1+4+16), then the version int (5) and the
		// root count (5).
		serialize("*Quatato"); // header
		serialize(fileversion);
		serialize(objs.Count);
		for (int j = 0; j < objs.Count; j++)
		{
			landsdef ld = objs[j].GetComponent<landsdef>();
			oneobjecttobytes(-1, objs[j], fieldstobesaved, (ld == null) ? (componentstobesaved) : (ld.componentstobesaved));
		}
		// Trims the buffer to the bytes actually written.
		Array.Resize<byte>(ref BUFF, wpos);

		Debug.Log("Save: " + wpos.ToString() + " bytes generated in " + (Environment.TickCount - prevtick).ToString() + " ms");

		return (BUFF);
	}

	static List<GameObject> lobjs = new List<GameObject>(); // temp gameobject lists to assign parent when loading
}
