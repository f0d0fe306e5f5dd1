/*
 * Stores a named list of listeners in serialisable form and, when fired, calls a chosen method on
 * each listener's component by reflection with stored typed arguments. Each listener names a
 * GameObject directly or through a tag, a component type name, a method name and an array of
 * Parameter values. The first Invoker.Fire runs InitialiseInvokers. That resolves each tag through
 * CachedUniqueTagObjectMap, looks up the component and packs the Parameter values into a cached
 * object array. Each Listener.Fire then passes that array to InvokeMember. ParametersSupported
 * checks a method signature against the argument kinds this class accepts.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[System.Serializable]
public class Invoker
{
	[System.Serializable]
	public class Parameter
	{
		public enum ParameterType
		{
			None,
			Bool,
			Int,
			Float,
			String,
			Vector2,
			Vector4,
			Object,
			Enum,
		}

		/// <summary>
		/// Selects which of the value slots below InitialiseParameters reads; the other slots keep
		/// whatever they last held.
		/// </summary>
		[SerializeField] private ParameterType paramType;

		[SerializeField] private bool			boolParam;
		[SerializeField] private int			intParam;
		[SerializeField] private float			floatParam;
		[SerializeField] private string			stringParam;
		[SerializeField] private Vector2		vector2Param;
		[SerializeField] private Vector4		vector4Param;
		[SerializeField] private UnityEngine.Object	objectReferenceParam;

		[SerializeField] private string			objectReferenceParamTypeName;
		[SerializeField] private bool			objectReferenceParamTypeSet;

		[SerializeField] private string			enumTypeName;

		public Parameter()
		{
			parameterType			= ParameterType.None;
			boolParam 				= false;
			intParam				= 0;
			floatParam				= 0.0f;
			stringParam				= "";
			vector4Param			= UnityEngine.Vector4.zero;
			objectReferenceParam	= null;
			objectReferenceParamTypeName = typeof(UnityEngine.Object).FullName;
			objectReferenceParamTypeSet	 = false;
		}

		/// <summary>
		/// Setting this directly changes only the tag, not any stored value.
		/// </summary>
		public ParameterType parameterType
		{
			get {return paramType;}
			set {paramType = value;}
		}

		/// <summary>
		/// Each typed setter also switches parameterType, so whichever setter ran last decides the
		/// argument that gets passed.
		/// </summary>
		public bool boolParameter
		{
			get { return boolParam; }
			set { parameterType = ParameterType.Bool; boolParam = value; }
		}

		public int intParameter
		{
			get { return intParam; }
			set { parameterType = ParameterType.Int; intParam = value; }
		}

		public float floatParameter
		{
			get { return floatParam; }
			set { parameterType = ParameterType.Float; floatParam = value; }
		}

		public string stringParameter
		{
			get { return stringParam; }
			set { parameterType = ParameterType.String; stringParam = value;}
		}

		public Vector2 vector2Parameter
		{
			get { return new Vector2(vector2Param.x, vector2Param.y); }
			set { parameterType = ParameterType.Vector2; vector2Param = value; }
		}

		public Vector4 vector4Parameter
		{
			get { return vector4Param; }
			set { parameterType = ParameterType.Vector4; vector4Param = value; }
		}

		public UnityEngine.Object objectReferenceParameter
		{
			get { return objectReferenceParam; }
			set { parameterType = ParameterType.Object; objectReferenceParam = value; }
		}

		/// <summary>
		/// Neither this nor objectReferenceParameterTypeSet changes parameterType, and
		/// InitialiseParameters does not read them.
		/// </summary>
		public string objectReferenceParameterTypeName
		{
			get { return objectReferenceParamTypeName; }
			set { objectReferenceParamTypeName = value; }
		}

		public bool objectReferenceParameterTypeSet
		{
			get { return objectReferenceParamTypeSet; }
			set { objectReferenceParamTypeSet = value; }
		}

		public System.Enum GetEnumParameter(string debugName)
		{
			return GetEnumParameter(debugName, null);
		}

		/// <summary>
		/// Loads the type named by enumTypeName through FindType, and uses fallBackType only when
		/// that name is null or empty. If neither is available it logs and returns null. The stored
		/// int becomes the enum value, or the first declared value when no member has that number;
		/// for enum {A=0, B=1} and intParam 5 the result is A.
		/// </summary>
		public System.Enum GetEnumParameter(string debugName, System.Type fallBackType)
		{
			System.Enum enumParameter;

			Type loadedEnumType;

			if (enumTypeName != null && enumTypeName != "")
				loadedEnumType = FindType(enumTypeName);
			else
			{
				if (fallBackType == null)
				{
					Debug.LogError("Enum type not properly serialised on invoker "+debugName);
					return null;
				}
				loadedEnumType = fallBackType;
			}

			if (Enum.IsDefined(loadedEnumType, intParameter))
				enumParameter = (System.Enum)Enum.Parse(loadedEnumType, Enum.GetName(loadedEnumType, intParameter));
			else
				enumParameter = (System.Enum)Enum.Parse(loadedEnumType, Enum.GetName(loadedEnumType, Enum.GetValues(loadedEnumType).GetValue(0)));

			return enumParameter;
		}

		private bool IsEnumDefined(System.Type enumType, int value)
		{
		    var enumValue = (Enum) Enum.ToObject(enumType, value);
		    var numericValue = Convert.ChangeType(enumValue, Enum.GetUnderlyingType(enumType));

		    return ((int) numericValue) == value;
		}

		/// <summary>
		/// Type.GetType handles names it can resolve without an assembly qualifier; otherwise every
		/// loaded assembly is searched and the first match wins. Returns null if no assembly has
		/// the name.
		/// </summary>
		private static Type FindType(string typeName)
		{
			Type type = Type.GetType(typeName);
			if (type != null)
				return type;

			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
			{
				type = assembly.GetType(typeName);
				if (type != null)
					return type;
			}

			return null;
		}

		/// <summary>
		/// Stores the enum's type as its ToString name plus its value as an int. Convert.ToInt32
		/// throws OverflowException for values outside the int range, such as large members of a
		/// ulong-backed enum.
		/// </summary>
		public void SetEnumParameter(System.Enum enumValue)
		{
			parameterType = ParameterType.Enum;
			enumTypeName = enumValue.GetType().ToString();
			intParam = Convert.ToInt32(enumValue);
		}

		/// <summary>
		/// True only when the kind is Enum and both the type name and the int value match those
		/// that SetEnumParameter would store for this value.
		/// </summary>
		public bool IsEnumParameterSet(System.Enum enumValue)
		{
			int intVal = Convert.ToInt32(enumValue);
			string enumType = enumValue.GetType().ToString();

			return parameterType==ParameterType.Enum && enumTypeName==enumType && intParameter==intVal;
		}
	}

	[System.Serializable]
	public class Listener
	{
		public UnityEngine.GameObject	listener;
		public string					listenerTag;
		public Component				subListener;
		public string					subListenerTypeName;
		public string					methodName;
		public string					methodNameSimple;
		[SerializeField] private Invoker.Parameter[] 	internal_parameters;
		
		public string inspectorTagWarning;
		
		System.Type[] paramterTypes;
		/// <summary>
		/// Starts true and is set again only by the parameters setter. Editing an element of the
		/// existing array in place does not rebuild the cached arguments; assign the array again
		/// for that.
		/// </summary>
		private bool parametersDirty = true;
		
		public Invoker.Parameter[] parameters
		{
			get
			{
				return internal_parameters;
			}
			set
			{
				internal_parameters = value;
				parametersDirty = true;
			}
		}
		
		/// <summary>
		/// Boxed arguments passed by the parameterless Fire. It is not reallocated when parameters
		/// is null, so in that case the method is invoked with whatever it already held, initially
		/// null (no arguments).
		/// </summary>
		private object[]				internalInvokeParameters;
		
		public Listener()
		{
			listener		= null;
			subListener		= null;
			methodName		= "";
			methodNameSimple = "";
			parameters		= null;
		}

		public string InitialiseListener()
		{
			return InitialiseListener("");
		}

		/// <summary>
		/// Looks up the tag only when no GameObject is assigned and listenerTag is not "". Returns
		/// "" on success or a message otherwise; a UnityException from the lookup is reported as an
		/// unknown tag.
		/// </summary>
		public string InitialiseListener(string invokerName)
		{
			if (listener == null && listenerTag != "")
			{
				try
				{
					listener = CachedUniqueTagObjectMap.GetObject(listenerTag);
				}
				catch (UnityException)
				{
					return "Invoker "+invokerName+": No tag exists called "+listenerTag+".";
				}

				if (listener == null)
					return "Invoker "+invokerName+": No GameObject tagged "+listenerTag+".";
			}

			return "";
		}

		public void InitialiseSubListener()
		{
			InitialiseSubListener("");
		}

		/// <summary>
		/// The error is logged, not thrown. subListener is filled only when a GameObject was found
		/// and a type name is set; if GetComponent finds nothing, subListener stays null and Fire
		/// skips this listener.
		/// </summary>
		public void InitialiseSubListener(string invokerName)
		{
			string errorString = InitialiseListener(invokerName);

			if (errorString!="")
				Debug.LogError(errorString);

			if (listener != null && subListenerTypeName != "")
				subListener = listener.GetComponent(subListenerTypeName);
		}

		public void InitialiseParameters()
		{
			InitialiseParameters("");
		}

		/// <summary>
		/// Converts each Parameter by its kind into the slot with the same index, so argument order
		/// follows the array. A zero-length array gives an empty argument list.
		/// </summary>
		public void InitialiseParameters(string invokerName)
		{
			if (!parametersDirty)
				return;

			if (parameters != null)
				internalInvokeParameters = new object[parameters.Length];
			
			if (parameters != null && parameters.Length > 0) 
			{
				for (int j = 0; j < parameters.Length; j++)
				{
					switch(parameters[j].parameterType)
					{
					case Invoker.Parameter.ParameterType.None:
						// The slot for this index stays null, and the method still gets called
						// with it.
						Debug.LogError("Invoker "+invokerName+": ParamertType == None. This means a parameter was not set.");
						continue;
					case Invoker.Parameter.ParameterType.Bool:
						internalInvokeParameters[j] = parameters[j].boolParameter;
						continue;
					case Invoker.Parameter.ParameterType.Int:
						internalInvokeParameters[j] = parameters[j].intParameter;
						continue;
					case Invoker.Parameter.ParameterType.Float:
						internalInvokeParameters[j] = parameters[j].floatParameter;
						continue;
					case Invoker.Parameter.ParameterType.String:
						internalInvokeParameters[j] = parameters[j].stringParameter;
						continue;
					case Invoker.Parameter.ParameterType.Vector2:
						internalInvokeParameters[j] = parameters[j].vector2Parameter;
						continue;
					case Invoker.Parameter.ParameterType.Vector4:
						internalInvokeParameters[j] = parameters[j].vector4Parameter;
						continue;
					case Invoker.Parameter.ParameterType.Object:
						internalInvokeParameters[j] = parameters[j].objectReferenceParameter;
						continue;
					case Invoker.Parameter.ParameterType.Enum:
						internalInvokeParameters[j] = parameters[j].GetEnumParameter(invokerName);
						continue;
					}
				}
			}
			// Cleared even after None errors, so those errors are logged once until the array is
			// reassigned.
			parametersDirty = false;
		}
		
		/// <summary>
		/// Uses the caller's arguments instead of the cached ones. With no try/catch here,
		/// exceptions from the target reach the caller wrapped by reflection.
		/// </summary>
		public void Fire(string invokerName, bool debugEvent, params object [] invokeParameters)
		{
			if (listener==null || subListener==null)
			{
				if (debugEvent)
					Debug.LogWarning("Invoker "+invokerName+": contains a null event listener.");

				return;
			}

			if (debugEvent)
			{
				float debugNoParams = 0.0f;

				if (invokeParameters != null)
					debugNoParams = (float)invokeParameters.Length;

				string debugParameterString = "parameters";
				if (debugNoParams == 1.0f)
					debugParameterString = "parameter";

				Debug.Log("Invoker "+invokerName+": Invoking "+methodName+" on "+listener.name+"'s Component "+subListener.GetType().Name+" with "+debugNoParams+debugParameterString+".");
			}

			// The method is chosen by methodNameSimple and the runtime argument types; methodName
			// only appears in the log text. Public, non-public, instance and static methods are
			// all considered.
			subListener.GetType().InvokeMember(methodNameSimple, BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static, null, subListener, invokeParameters);
		}

		/// <summary>
		/// Builds cached arguments on demand when they are dirty, then invokes and logs any failure
		/// instead of throwing.
		/// </summary>
		public void Fire(string invokerName, bool debugEvent)
		{
			if (listener==null || subListener==null)
			{
				if (debugEvent)
					Debug.LogWarning("Invoker "+invokerName+": contains a null event listener.");

				return;
			}
			
			if (parametersDirty)
				InitialiseParameters(invokerName);

			if (debugEvent)
			{
				float debugNoParams = 0.0f;

				if (internalInvokeParameters != null)
					debugNoParams = (float)internalInvokeParameters.Length;

				string debugParameterString = "parameters";
				if (debugNoParams == 1.0f)
					debugParameterString = "parameter";

				Debug.Log("Invoker "+invokerName+": Invoking "+methodName+" on "+listener.name+"'s Component "+subListener.GetType().Name+" with "+debugNoParams+debugParameterString+".");
			}

			try
			{
				subListener.GetType().InvokeMember(methodNameSimple, BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static, null, subListener, internalInvokeParameters);
			}
			catch (System.Exception e)
			{
				// Reflection wraps an exception thrown by the target method, so the inner one is
				// logged when present to show the real cause.
				System.Exception cause = e.InnerException ?? e;
				Debug.LogError(cause.Message+"\n"+cause.StackTrace);
			}
		}

	}

	public string name;
	public Listener[] listeners;

	public bool inspectorFoldout;
	public bool debugInvoker;
	public bool readOnlyName = false;

	/// <summary>
	/// Set at the start of InitialiseInvokers, even when listeners is null. Listeners assigned
	/// afterwards are not resolved until ReinitialiseInvokers is called.
	/// </summary>
	private bool initialised = false;

	public Invoker()
	{
		name = "Invoker";
		listeners = null;
		inspectorFoldout = false;
		debugInvoker = false;
		readOnlyName = false;
	}

	public Invoker(string newName, bool readOnlyName)
	{
		name = newName;
		listeners = null;
		inspectorFoldout = false;
		debugInvoker = false;
		this.readOnlyName = readOnlyName;
	}
	
	/// <summary>
	/// Re-resolves tags and components. Cached arguments are rebuilt only for listeners whose
	/// parameters array was reassigned.
	/// </summary>
	public void ReinitialiseInvokers()
	{
		initialised=false;
		InitialiseInvokers();
	}

	public void InitialiseInvokers()
	{
		initialised=true;
		if (listeners == null)
			return;

		for (int i = 0; i < listeners.Length; i++)
		{
			listeners[i].InitialiseSubListener(name);
			listeners[i].InitialiseParameters(name);
		}
	}

	public virtual void Fire()
	{
		Fire(false);
	}
	
	/// <summary>
	/// Listeners fire in array order, each logging when debugInvoker or forceDebugEvent is true. A
	/// listener with a null GameObject or component is skipped.
	/// </summary>
	public virtual void Fire(bool forceDebugEvent)
	{
		if (!initialised)
			InitialiseInvokers();

		if (listeners == null)
			return;

		for (int i = 0; i < listeners.Length; i++)
		{		
			listeners[i].Fire(name,  debugInvoker || forceDebugEvent);
		}
	}

	public static readonly List<Type> supportedValueTypes = new List<Type>() {
		typeof(bool),
		typeof(int),
		typeof(string),
		typeof(float),
		typeof(Vector2),
		typeof(Vector3),
		typeof(Vector4),
		typeof(Color),
		typeof(LayerMask),
	};

	/// <summary>
	/// Null or empty lists pass. Otherwise each type must be in supportedValueTypes, an enum, or
	/// derived from UnityEngine.Object, and the first failure returns false; (int, GameObject)
	/// passes, while (double) fails.
	/// </summary>
	public static bool ParametersSupported(ParameterInfo[] parameters)
	{
		if (parameters == null)
			return true;

		if (parameters.Length == 0)
			return true;

		for (int i = 0; i < parameters.Length; ++i)
		{
			ParameterInfo param = parameters[i];

			bool paramSupported = false;

			if (supportedValueTypes.Contains(param.ParameterType))
				paramSupported = true;

			if (param.ParameterType.IsEnum)
				paramSupported = true;

			if (typeof(UnityEngine.Object).IsAssignableFrom(param.ParameterType))
				paramSupported = true;

			if (!paramSupported)
				return false;
		}

		return true;
	}
}
