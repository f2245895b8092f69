/*
 * Converts object graphs to and from JSONObject trees using reflection. ToJSON handles enums,
 * primitives, dates, strings, one-dimensional arrays, qualifying generic collections, and classes
 * or structs field by field. A class instance gets an id field the first time it is written and is
 * written as a bare number after that. Before calling createFromJSON on a tree that may use a bare
 * number ahead of its full definition, call traverseForInternalId on it so that definition can be
 * found. Both directions share the id-to-object tables, which persist for the life of the
 * serializer, and every per-element or per-field error is routed through OnException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.Serialization;

using UnityEngine;

using Object = System.Object;


public class JSONObjectSerializer {
	/// <summary>
	/// A non-null result is used as-is instead of creating an instance; if the callee leaves the
	/// flag true, the JSON's fields are still copied onto that object, and if it sets it false the
	/// object is returned untouched.
	/// </summary>
	public delegate Object ResolveExternalReferenceDelegate(Type targetType, JSONObject sourceJSON, ref bool sourceJSONIsDefinition);
	public ResolveExternalReferenceDelegate resolveExternalReference;
	/// <summary>
	/// Called for every class instance that createFromJSON creates or resolves, after any internal
	/// id has been recorded.
	/// </summary>
	public Action<JSONObject, Object> registerExternalReference;


	private static string INTERNAL_ID_FIELD = "__serialRefID";
	/// <summary>
	/// Read from a definition reached through a bare-number reference; the code here reads it but
	/// never writes it.
	/// </summary>
	private static string TYPE_NAME_FIELD = "__unity_componentType";
	/// <summary>
	/// Read from an inline object definition to choose the type to create; the code here reads it
	/// but never writes it.
	/// </summary>
	private static string REF_TYPE_NAME_FIELD = "__objectType";

	/// <summary>
	/// Maps id to its defining JSON object; only traverseForInternalId fills it, and the first
	/// definition seen for an id wins.
	/// </summary>
	private Dictionary<int, JSONObject> internalIdToJSONTable = new Dictionary<int, JSONObject>();
	private Dictionary<int, Object> internalIdToObjectTable = new Dictionary<int, Object>();
	/// <summary>
	/// Compares by reference identity, so two distinct instances that are Equals still get separate
	/// ids.
	/// </summary>
	private Dictionary<Object, int> objectToInternalIdTable = new Dictionary<Object, int>(ReferenceEqualityComparer.Instance);

	/// <summary>
	/// Activator.CreateInstance needs a parameterless constructor for classes; value types always
	/// work.
	/// </summary>
	public Func<Type, Object> creatorCallback = Activator.CreateInstance;
	/// <summary>
	/// By default the stored type name is ignored and the declared field type is created.
	/// </summary>
	public Func<Type, string, Type> creatingTypeCallback = defaultCreatingType;


	public static Type defaultCreatingType(Type fieldType, string typeName) {
		return fieldType;
	}
	/// <summary>
	/// Type.GetType returns null for a name it cannot resolve, and in that case the declared type
	/// is used instead.
	/// </summary>
	public static Type originalCreatingType(Type fieldType, string typeName) {
		Type originalType;
		if((originalType = Type.GetType(typeName)) != null) {
			return originalType;
		}
		return fieldType;
	}


	public JSONObject ToJSON(Object sourceData) {
		if(sourceData == null) {
			return JSONObject.nullJO;
		}

		Type sourceType = sourceData.GetType();
		if(sourceType.IsEnum) {
			// Enums are stored as their Int32 value, e.g. a member with value 3 becomes the number
			// 3.
			return JSONObject.CreateJSONNumber(Convert.ToInt32(sourceData));
		}

		switch(Type.GetTypeCode(sourceType)) {
		case TypeCode.Empty:
			return JSONObject.nullJO;
		case TypeCode.DBNull:
			return JSONObject.nullJO;
		case TypeCode.Boolean:
			return JSONObject.CreateJSONBool((bool)sourceData);
		case TypeCode.Char:
			// Stored as a one-character string; the reader takes str[0].
			return JSONObject.CreateJSONString(new String((char)sourceData, 1));
		case TypeCode.SByte:
		case TypeCode.Byte:
		case TypeCode.Int16:
		case TypeCode.UInt16:
		case TypeCode.Int32:
		case TypeCode.UInt32:
		case TypeCode.Int64:
		case TypeCode.UInt64:
			// The text form keeps the full value for 64-bit types.
			return JSONObject.CreateJSONNumber(Convert.ToDouble(sourceData), Convert.ToString(sourceData, CultureInfo.InvariantCulture));
		case TypeCode.Single:
			// The reader parses this text rather than the float, so 1.5f comes back from "1.5"
			// without being widened to double.
			return JSONObject.CreateJSONNumber((float)sourceData, Convert.ToString(sourceData, CultureInfo.InvariantCulture));
		case TypeCode.Double:
		case TypeCode.Decimal:
			return JSONObject.CreateJSONNumber(Convert.ToDouble(sourceData), Convert.ToString(sourceData, CultureInfo.InvariantCulture));
		case TypeCode.DateTime:
			// Round-trip "o" format, which is read back with RoundtripKind so DateTime.Kind is
			// preserved.
			return JSONObject.CreateJSONString(((DateTime)sourceData).ToString("o"));
		case TypeCode.String:
			return JSONObject.CreateJSONString((String)sourceData);
		case TypeCode.Object:
			if(sourceType.IsArray) {
				// Only one-dimensional arrays are supported; int[,] throws RankException.
				if(sourceType.GetArrayRank() != 1) {
					throw new RankException();
				}
				Array arraySource = (Array)sourceData;
				JSONObject arrayJso = JSONObject.CreateJSONArray();
				for(int i = 0; i < arraySource.Length; i++) {
					try {
						arrayJso.Add(ToJSON(arraySource.GetValue(i)));
					} catch(Exception exception) {
						// The path segment "[i]" is prefixed to the error; if an override returns
						// instead of throwing, the element is skipped and the loop continues.
						OnException("[" + i + "]", exception);
					}
				}
				return arrayJso;
			} else if(IsSerializeCollectionAndElement(sourceType)) {
				IEnumerable enumerableSource = (IEnumerable)sourceData;
				JSONObject elmJso = JSONObject.CreateJSONArray();
				int i = 0;
				foreach(Object arrayElementSource in enumerableSource) {
					try {
						elmJso.Add(ToJSON(arrayElementSource));
					} catch(Exception exception) {
						OnException("[" + i + "]", exception);
					}
					i++;
				}
				return elmJso;
			} else if(sourceType.IsClass || sourceType.IsValueType) {
				JSONObject containerJso = JSONObject.CreateJSONObject();
				// A class instance is written in full once, with its id; where it is met again, only
				// the id is written, so shared references stay shared and cycles end.
				if(sourceType.IsClass) {
					int internalId;
					if(objectToInternalIdTable.TryGetValue(sourceData, out internalId)) {
						return JSONObject.CreateJSONNumber(internalId);
					}
					// Picks the lowest free id from Count+1 upward; with ids {1,3} taken, Count is
					// 2, candidate 3 is taken, so 4 is used.
					internalId = internalIdToObjectTable.Count + 1;
					while(internalIdToObjectTable.ContainsKey(internalId)) {
						internalId++;
					}
					// Registered before its fields are written, so a cycle back to this object
					// hits the lookup above and writes only the number.
					internalIdToObjectTable.Add(internalId, sourceData);
					objectToInternalIdTable.Add(sourceData, internalId);
					containerJso.AddField(INTERNAL_ID_FIELD, JSONObject.CreateJSONNumber(internalId));
				}
				// GetFields on the runtime type with these flags does not return private fields
				// declared in base classes.
				foreach(FieldInfo fieldInfo in sourceType.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)) {
					if(IsSerializeField(fieldInfo)) {
						try {
							containerJso.AddField(fieldInfo.Name, ToJSON(fieldInfo.GetValue(sourceData)));
						} catch(Exception exception) {
							OnException("." + fieldInfo.Name, exception);
						}
					}
				}
				// With the default IsSerializeProperty nothing is written here; an override must
				// opt properties in.
				foreach(PropertyInfo propertyInfo in sourceType.GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)) {
					if(IsSerializeProperty(propertyInfo)) {
						try {
							containerJso.AddField(propertyInfo.Name, ToJSON(propertyInfo.GetValue(sourceData, null)));
						} catch(Exception exception) {
							OnException("." + propertyInfo.Name, exception);
						}
					}
				}
				return containerJso;
			} else {
				throw new InvalidCastException("Cannot deserialize from type " + sourceType.Name);
			}
		default:
			throw new InvalidCastException("Cannot deserialize from type " + sourceType.Name);
		}
	}

	public Object createFromJSON(Type targetType, JSONObject sourceJSON) {
		if(targetType.IsEnum) {
			if(sourceJSON.type != JSONObject.Type.NUMBER) {
				throw new InvalidCastException("value is not a number");
			}
			return Enum.ToObject(targetType, sourceJSON.ni);
		}

		switch(Type.GetTypeCode(targetType)) {
		case TypeCode.Empty:
			return null;
		case TypeCode.DBNull:
			return DBNull.Value;
		case TypeCode.Boolean:
			if(sourceJSON.type != JSONObject.Type.BOOL) {
				throw new InvalidCastException("value is not a boolean");
			}
			return sourceJSON.b;
		case TypeCode.Char:
			if(sourceJSON.type != JSONObject.Type.STRING) {
				throw new InvalidCastException("value is not a string");
			}
			// An empty string throws here.
			return sourceJSON.str[0];
		case TypeCode.SByte:
		case TypeCode.Byte:
		case TypeCode.Int16:
		case TypeCode.UInt16:
		case TypeCode.Int32:
		case TypeCode.UInt32:
		case TypeCode.Int64:
		case TypeCode.UInt64:
		case TypeCode.Single:
		case TypeCode.Double:
		case TypeCode.Decimal:
			if(sourceJSON.type != JSONObject.Type.NUMBER) {
				throw new InvalidCastException("value is not a number");
			}
			// Parses the number's text, not the double, so a long such as 9007199254740993 is kept
			// exactly; text outside the target range, e.g. "300" for Byte, throws
			// OverflowException.
			return Convert.ChangeType(sourceJSON.str, targetType, CultureInfo.InvariantCulture);
		case TypeCode.DateTime:
			if(sourceJSON.type != JSONObject.Type.STRING) {
				throw new InvalidCastException("value is not a string");
			}
			return DateTime.Parse(sourceJSON.str, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
		case TypeCode.String:
			if(sourceJSON.type == JSONObject.Type.NULL) {
				return null;
			} else if(sourceJSON.type == JSONObject.Type.STRING) {
				return sourceJSON.str;
			} else {
				throw new InvalidCastException("value is not a string");
			}
		case TypeCode.Object:
			if(sourceJSON.type == JSONObject.Type.NULL) {
				return null;
			} else if(targetType.IsArray) {
				if(targetType.GetArrayRank() != 1) {
					throw new RankException();
				}
				if(sourceJSON.type != JSONObject.Type.ARRAY) {
					throw new InvalidCastException("value is not an array");
				}
				Type elementType = targetType.GetElementType();
				// The array's length comes from the JSON list, not from the target type.
				Array array = Array.CreateInstance(elementType, sourceJSON.list.Count);
				for(int i = 0; i < array.Length; i++) {
					try {
						array.SetValue(createFromJSON(elementType, sourceJSON[i]), i);
					} catch(Exception exception) {
						OnException("[" + i + "]", exception);
					}
				}
				return array;
			} else if(IsSerializeCollectionAndElement(targetType)) {
				// The element type is the first generic argument; the instance comes from
				// creatorCallback and is filled through its public Add method found by reflection.
				Type elementType = targetType.GetGenericArguments()[0];
				Object array = creatorCallback(targetType);
				MethodInfo addMethod = targetType.GetMethod("Add");
				Object[] parameter = new Object[1];
				for(int i = 0; i < sourceJSON.list.Count; i++) {
					try {
						parameter[0] = createFromJSON(elementType, sourceJSON[i]);
						addMethod.Invoke(array, parameter);
					} catch(Exception exception) {
						OnException("[" + i + "]", exception);
					}
				}
				return array;
			} else if(targetType.IsClass || targetType.IsValueType) {
				Object containerObject;
				Boolean isCreateInstance = true;

				// instantiate and resolve reference
				if(!targetType.IsClass) {
					containerObject = creatorCallback(targetType);
				} else {
					if((containerObject = resolveReference(targetType, sourceJSON, ref isCreateInstance)) == null) {
						// A bare number whose definition traverseForInternalId found is built from
						// that definition. The recursive call registers the instance under the
						// definition's id, and because resolveReference has already set the flag
						// false for numbers, the method returns below without refilling fields.
						if(sourceJSON.type == JSONObject.Type.NUMBER && internalIdToJSONTable.TryGetValue((int)sourceJSON.n, out JSONObject sourceClassJSON)) {
							Type overrideType = targetType;
							JSONObject typeNameJso = sourceClassJSON.GetField(TYPE_NAME_FIELD);
							if(typeNameJso != null && typeNameJso.type == JSONObject.Type.STRING) {
								overrideType = creatingTypeCallback(targetType, typeNameJso.str);
							}
							containerObject = createFromJSON(overrideType, sourceClassJSON);
						} else {
							// Inline definition: create an empty instance, optionally of the named
							// type, and let the loops below fill it.
							Type overrideType = targetType;
							JSONObject typeNameJso = sourceJSON.GetField(REF_TYPE_NAME_FIELD);
							if(typeNameJso != null && typeNameJso.type == JSONObject.Type.STRING) {
								overrideType = creatingTypeCallback(targetType, typeNameJso.str);
							}
							containerObject = creatorCallback(overrideType);
						}
					}
					// Registered before its fields are filled, so nested references to the same id
					// resolve to this same instance and cycles end.
					registerReference(sourceJSON, containerObject);

					if(!isCreateInstance) {
						return containerObject;
					}
				}

				// Uses the created object's runtime type, which can be a subtype chosen by
				// creatingTypeCallback.
				foreach(FieldInfo fieldInfo in containerObject.GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)) {
					if(IsSerializeField(fieldInfo)) {
						try {
							JSONObject json = sourceJSON.GetField(fieldInfo.Name);
							if(json == null) {
								// A missing field counts as an error; with the default handler it
								// aborts the whole read.
								throw new ArgumentNullException(fieldInfo.Name, "Field not found");
							}
							fieldInfo.SetValue(containerObject, createFromJSON(fieldInfo.FieldType, json));
						} catch(Exception exception) {
							OnException("." + fieldInfo.Name, exception);
						}
					}
				}
				foreach(PropertyInfo propertyInfo in containerObject.GetType().GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)) {
					if(IsSerializeProperty(propertyInfo)) {
						try {
							JSONObject json = sourceJSON.GetField(propertyInfo.Name);
							if(json == null) {
								throw new ArgumentNullException(propertyInfo.Name, "Field not found");
							}
							propertyInfo.SetValue(containerObject, createFromJSON(propertyInfo.PropertyType, json), null);
						} catch(Exception exception) {
							OnException("." + propertyInfo.Name, exception);
						}
					}
				}

				return containerObject;
			} else {
				throw new InvalidCastException("Cannot deserialize from type " + targetType.Name);
			}
		default:
			throw new InvalidCastException("Cannot deserialize from type " + targetType.Name);
		}
	}

	/// <summary>
	/// Recursively records every object that carries a numeric id, descending into the children of
	/// objects and arrays; a duplicate id keeps the first object found.
	/// </summary>
	public void traverseForInternalId(JSONObject sourceJSON) {
		if(sourceJSON.type == JSONObject.Type.OBJECT) {
			JSONObject internalIdJso = sourceJSON.GetField(INTERNAL_ID_FIELD);
			if(internalIdJso != null && internalIdJso.type == JSONObject.Type.NUMBER && !internalIdToJSONTable.ContainsKey((int)internalIdJso.n)) {
				internalIdToJSONTable.Add((int)internalIdJso.n, sourceJSON);
			}
		}
		if(sourceJSON.type == JSONObject.Type.OBJECT || sourceJSON.type == JSONObject.Type.ARRAY) {
			for(int i = 0; i < sourceJSON.list.Count; i++) {
				traverseForInternalId(sourceJSON[i]);
			}
		}
	}

	/// <summary>
	/// Override this to log and continue; a failed field or element is then left at its default
	/// value.
	/// </summary>
	protected virtual void OnException(string sourceField, Exception ex) {
		OnExceptionRethrow(sourceField, ex);
	}

	protected void OnExceptionRethrow(string sourceField, Exception ex) {
		// Paths build up from the inside out as nested calls rethrow, e.g. ".items" + "[2]" + the
		// inner message.
		throw new SerializationException(sourceField + ex.Message, ex);
	}

	/// <summary>
	/// Tries three sources in order: a bare number already mapped to an object, the external hook,
	/// then the id carried by an inline definition that has already been built. Ids are truncated
	/// to int.
	/// </summary>
	protected virtual Object resolveReference(Type fieldType, JSONObject sourceJSON, ref Boolean sourceJSONIsDefinition) {
		Object resolvedReference;

		if(sourceJSON.type == JSONObject.Type.NUMBER) {
			sourceJSONIsDefinition = false;
			if(internalIdToObjectTable.TryGetValue((int)sourceJSON.n, out resolvedReference)) {
				return resolvedReference;
			}
		}
		if(resolveExternalReference != null) {
			if((resolvedReference = resolveExternalReference(fieldType, sourceJSON, ref sourceJSONIsDefinition)) != null) {
				return resolvedReference;
			}
		}
		JSONObject internalIdJso = sourceJSON.GetField(INTERNAL_ID_FIELD);
		if(internalIdJso != null && internalIdJso.type == JSONObject.Type.NUMBER && internalIdToObjectTable.TryGetValue((int)internalIdJso.n, out resolvedReference)) {
			return resolvedReference;
		}
		return null;
	}

	/// <summary>
	/// Records the instance under the bare number or under the definition's id, skipping ids
	/// already taken so that the first instance keeps that id, and then notifies the external hook.
	/// </summary>
	protected virtual void registerReference(JSONObject sourceJSON, Object targetClassInstance) {
		if(sourceJSON.type == JSONObject.Type.NUMBER && !internalIdToObjectTable.ContainsKey((int)sourceJSON.n)) {
			internalIdToObjectTable.Add((int)sourceJSON.n, targetClassInstance);
			objectToInternalIdTable.Add(targetClassInstance, (int)sourceJSON.n);
		}
		JSONObject internalIdJso = sourceJSON.GetField(INTERNAL_ID_FIELD);
		if(internalIdJso != null && internalIdJso.type == JSONObject.Type.NUMBER && !internalIdToObjectTable.ContainsKey((int)internalIdJso.n)) {
			internalIdToObjectTable.Add((int)internalIdJso.n, targetClassInstance);
			objectToInternalIdTable.Add(targetClassInstance, (int)internalIdJso.n);
		}
		if(registerExternalReference != null) {
			registerExternalReference(sourceJSON, targetClassInstance);
		}
	}

	/// <summary>
	/// Skips NonSerialized fields; non-public fields also need Unity's [SerializeField]; the
	/// field's type must then qualify.
	/// </summary>
	protected virtual Boolean IsSerializeField(FieldInfo fieldInfo) {
		if(fieldInfo.IsNotSerialized || fieldInfo.IsDefined(typeof(NonSerializedAttribute), true)) {
			return false;
		}
		if(!fieldInfo.IsPublic && !fieldInfo.IsDefined(typeof(SerializeField), true)) {
			return false;
		}
		return IsSerializeType(fieldInfo.FieldType);
	}

	/// <summary>
	/// Properties are opt-in through an override.
	/// </summary>
	protected virtual Boolean IsSerializeProperty(PropertyInfo propertyInfo) {
		return false;
	}

	/// <summary>
	/// Array and collection classes qualify according to their element type, and other classes need
	/// [Serializable]. In the non-class branch, types that are not value types (such as interfaces)
	/// pass, as do the listed primitives, enums, serializable structs and the listed Unity structs.
	/// </summary>
	protected virtual Boolean IsSerializeType(Type fieldType) {
		if(fieldType.IsClass) {
			if(fieldType.IsArray) {
				return IsSerializeType(fieldType.GetElementType());
			} else if(IsSerializeCollectionClass(fieldType)) {
				return IsSerializeType(fieldType.GetGenericArguments()[0]);
			} else {
				return fieldType.IsSerializable;
			}
		} else {
			return !fieldType.IsValueType
				|| fieldType == typeof(Boolean)
				|| fieldType == typeof(Byte)
				|| fieldType == typeof(Int32)
				|| fieldType == typeof(Single)
				|| fieldType == typeof(String)
				|| fieldType.IsEnum
				|| fieldType.IsSerializable
				// UnityEngine.Vector2, UnityEngine.Vector3, UnityEngine.Vector4, UnityEngine.Quaternion
				|| fieldType == typeof(UnityEngine.Vector2)
				|| fieldType == typeof(UnityEngine.Vector3)
				|| fieldType == typeof(UnityEngine.Vector4)
				|| fieldType == typeof(UnityEngine.Quaternion)
				|| fieldType == typeof(UnityEngine.Bounds)
				|| fieldType == typeof(UnityEngine.Color)
				|| fieldType == typeof(UnityEngine.Rect);
		}
	}

	protected virtual Boolean IsSerializeCollectionClass(Type fieldType) {
		// Only closed generic classes with exactly one type argument are considered, so
		// Dictionary<K,V> is rejected.
		if(fieldType.IsClass && fieldType.IsGenericType && !fieldType.ContainsGenericParameters && fieldType.GetGenericArguments().Length == 1) {
			Type elementType = fieldType.GetGenericArguments()[0];

			// List<T>
			if(fieldType.GetGenericTypeDefinition() == typeof(List<>)) {
				return true;
			}

			// ICollection<T> of specific generic type
			Type[] interfaceArray = fieldType.GetInterfaces();
			// Accepts, for example, HashSet<int>, which implements ICollection<int> with the same
			// argument.
			foreach(Type interfaceType in interfaceArray) {
				if(interfaceType.IsGenericType
					&& interfaceType.GetGenericTypeDefinition() == typeof(ICollection<>)
					&& interfaceType.GetGenericArguments()[0] == elementType
				) {
					return true;
				}
			}
		}
		return false;
	}

	protected virtual Boolean IsSerializeCollectionAndElement(Type fieldType) {
		// Both the collection's shape and its element type must qualify; e.g. List<int> passes.
		return IsSerializeCollectionClass(fieldType) && IsSerializeType(fieldType.GetGenericArguments()[0]);
	}

}
