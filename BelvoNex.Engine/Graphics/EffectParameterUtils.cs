using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BelvoNex.Engine.Exceptions;

namespace BelvoNex.Engine.Graphics
{
	/// <summary>
	/// Static helpers that push camera, world and lighting values into effects, looking parameters
	/// up either by name or by semantic string.
	/// </summary>
	public static class EffectParameterUtils
	{
		/// <summary>
		/// Checks if effect has the given technique and throws MissingEffectTechniqueException if not.
		/// </summary>
		/// <param name="effect">Effect.</param>
		/// <param name="techniqueName">Technique name.</param>
		/// <exception cref="MissingEffectTechniqueException">Given effect doesn't have technique with given name.</exception>
		public static void CheckEffectTechnique(Effect effect, string techniqueName)
		{
			// The indexer yields null for an unknown technique name, so the null check below
			// covers a missing technique as well as one that fails validation.
			EffectTechnique technique = effect.Techniques[techniqueName];

			// A technique that exists but does not validate on the current device is reported the
			// same way as a missing one.
			if (technique == null || !technique.Validate())
			{
				throw new MissingEffectTechniqueException(techniqueName);
			}
		}

		/// <summary>
		/// Sets parameters in the given effect that are common for all world matrix values according to the given viewer.
		/// Parameter lookup is performed by semantics.
		/// You may want to use this method only when you batch geometry that uses the same effect.
		/// </summary>
		/// <param name="effect">Effect.</param>
		/// <param name="viewer">Viewer.</param>
		/// <exception cref="ArgumentNullException"><paramref name="effect"/> or <paramref name="viewer"/> is null.</exception> 
		public static void SetupWorldIndependentCommonParameters(Effect effect, Viewer viewer)
		{
			// Both arguments are checked before any parameter is touched, so a null never leaves
			// the effect half updated.
			if (effect == null)
			{
				throw new ArgumentNullException("effect");
			}

			if (viewer == null)
			{
				throw new ArgumentNullException("viewer");
			}

			// Note: missing effect parameters are ignored.
			SetParameterBySemantic(effect, StandartSemantics.ViewMatrix, viewer.ViewMatrix, false);
			SetParameterBySemantic(effect, StandartSemantics.ProjectionMatrix, viewer.ProjectionMatrix, false);
			SetParameterBySemantic(effect, StandartSemantics.ViewerPosition, viewer.Position, false);
		}

		/// <summary>
		/// Sets parameters in the given effect that are all world matrix-dependent according to the given viewer.
		/// Parameter lookup is performed by semantics.
		/// </summary>
		/// <param name="effect">Effect.</param>
		/// <param name="worldMatrix">World matrix.</param>
		/// <param name="viewer">Viewer.</param>
		/// <exception cref="ArgumentNullException"><paramref name="effect"/> or <paramref name="viewer"/> is null.</exception> 
		public static void SetupWorldDependentCommonParameters(Effect effect, Matrix worldMatrix, Viewer viewer)
		{
			if (effect == null)
			{
				throw new ArgumentNullException("effect");
			}

			if (viewer == null)
			{
				throw new ArgumentNullException("viewer");
			}

			// Note: missing effect parameters are ignored.
			Matrix worldView = worldMatrix * viewer.ViewMatrix;

			// Decompose fills all three out values; only the rotation is used below.
			Vector3 scale, translation;
			Quaternion rotation;
			// The return value of Decompose is ignored, so for a matrix that cannot be decomposed
			// the rotation is whatever the call left in it.
			worldMatrix.Decompose(out scale, out rotation, out translation);

			// The normal matrix holds rotation only; scale and translation are dropped, so normals
			// are turned but never stretched or moved.
			Matrix normalMatrix = Matrix.CreateFromQuaternion(rotation);
			// For a pure rotation the inverse equals the transpose, so this matches the normal
			// matrix transposed.
			Matrix normalMatrixInv = Matrix.Invert(normalMatrix);

			// Each value is set with errorIfNotFound false, so a shader may declare any subset of
			// these semantics.
			SetParameterBySemantic(effect, StandartSemantics.WorldMatrix, worldMatrix, false);
			SetParameterBySemantic(effect, StandartSemantics.NormalMatrix, normalMatrix, false);
			SetParameterBySemantic(effect, StandartSemantics.NormalMatrixInv, normalMatrixInv, false);
			SetParameterBySemantic(effect, StandartSemantics.WorldViewMatrix, worldView, false);

			// World-view is reused here, so the order is world, then view, then projection, as
			// row-vector matrices need.
			SetParameterBySemantic(effect, StandartSemantics.WorldViewProjectionMatrix,
				worldView * viewer.ProjectionMatrix, false);
		}

		/// <summary>
		/// Retreives parameter from given effect using its name.
		/// </summary>
		/// <param name="effect">Effect.</param>
		/// <param name="name">Name.</param>
		/// <param name="errorIfNotFound">
		/// Determines whether error should be thrown if parameter is not found.
		/// If set to false, null should be returned.
		/// </param>
		/// <exception cref="ArgumentNullException"><paramref name="effect"/> or <paramref name="name"/> is null.</exception> 
		/// <exception cref="MissingEffectParameterException"><paramref name="errorIfNotFound"/> is set to true and required parameter is not found in effect.</exception> 
		public static EffectParameter RetreiveParameterByName(Effect effect, string name, bool errorIfNotFound)
		{
			if (effect == null)
			{
				throw new ArgumentNullException("effect");
			}

			if (name == null)
			{
				throw new ArgumentNullException("name");
			}

			// The name indexer returns null for an unknown parameter instead of throwing, which
			// the branch below relies on.
			EffectParameter result = effect.Parameters[name];

			if (result == null)
			{
				if (errorIfNotFound)
				{
					throw new MissingEffectParameterException(name);
				}
			}

			// When errorIfNotFound is false this can be null, and every setter below checks for
			// that before use.
			return result;
		}

		/// <summary>
		/// Sets parameter in given effect using its name.
		/// </summary>
		/// <param name="effect">Effect.</param>
		/// <param name="name">Name.</param>
		/// <param name="value">Value to set.</param>
		/// <param name="errorIfNotFound">
		/// Determines whether error should be thrown if parameter is not found.
		/// If set to false, {<see cref="RetreiveParameterByName"/>} fails this method silently.
		/// </param>
		/// <exception cref="ArgumentNullException"><paramref name="effect"/> or <paramref name="name"/> is null.</exception> 
		/// <exception cref="MissingEffectParameterException"><paramref name="errorIfNotFound"/> is set to true and required parameter is not found in effect.</exception> 
		public static void SetParameterByName(Effect effect, string name, bool value, bool errorIfNotFound)
		{
			// Null checks on effect and name happen inside the retrieve call, before any value is
			// set.
			EffectParameter parameter = RetreiveParameterByName(effect, name, errorIfNotFound);

			if (parameter != null)
			{
				parameter.SetValue(value);
			}
		}

		/// <summary>
		/// Sets parameter in given effect using its name.
		/// </summary>
		/// <param name="effect">Effect.</param>
		/// <param name="name">Name.</param>
		/// <param name="value">Value to set.</param>
		/// <param name="errorIfNotFound">
		/// Determines whether error should be thrown if parameter is not found.
		/// If set to false, {<see cref="RetreiveParameterByName"/>} fails this method silently.
		/// </param>
		/// <exception cref="ArgumentNullException"><paramref name="effect"/> or <paramref name="name"/> is null.</exception> 
		/// <exception cref="MissingEffectParameterException"><paramref name="errorIfNotFound"/> is set to true and required parameter is not found in effect.</exception> 
		public static void SetParameterByName(Effect effect, string name, Vector4 value, bool errorIfNotFound)
		{
			EffectParameter parameter = RetreiveParameterByName(effect, name, errorIfNotFound);

			if (parameter != null)
			{
				parameter.SetValue(value);
			}
		}

		/// <summary>
		/// Sets parameter in given effect using its name.
		/// </summary>
		/// <param name="effect">Effect.</param>
		/// <param name="name">Name.</param>
		/// <param name="value">Value to set.</param>
		/// <param name="errorIfNotFound">
		/// Determines whether error should be thrown if parameter is not found.
		/// If set to false, {<see cref="RetreiveParameterByName"/>} fails this method silently.
		/// </param>
		/// <exception cref="ArgumentNullException"><paramref name="effect"/> or <paramref name="name"/> is null.</exception> 
		/// <exception cref="MissingEffectParameterException"><paramref name="errorIfNotFound"/> is set to true and required parameter is not found in effect.</exception> 
		public static void SetParameterByName(Effect effect, string name, Vector3 value, bool errorIfNotFound)
		{
			EffectParameter parameter = RetreiveParameterByName(effect, name, errorIfNotFound);

			if (parameter != null)
			{
				parameter.SetValue(value);
			}
		}

		/// <summary>
		/// Sets parameter in given effect using its name.
		/// </summary>
		/// <param name="effect">Effect.</param>
		/// <param name="name">Name.</param>
		/// <param name="value">Value to set.</param>
		/// <param name="errorIfNotFound">
		/// Determines whether error should be thrown if parameter is not found.
		/// If set to false, <see cref="RetreiveParameterByName"/> fails this method silently.
		/// </param>
		/// <exception cref="ArgumentNullException"><paramref name="effect"/> or <paramref name="name"/> is null.</exception> 
		/// <exception cref="MissingEffectParameterException"><paramref name="errorIfNotFound"/> is set to true and required parameter is not found in effect.</exception> 
		public static void SetParameterByName(Effect effect, string name, Vector2 value, bool errorIfNotFound)
		{
			EffectParameter parameter = RetreiveParameterByName(effect, name, errorIfNotFound);

			if (parameter != null)
			{
				parameter.SetValue(value);
			}
		}

		/// <summary>
		/// Sets parameter in given effect using its name.
		/// </summary>
		/// <param name="effect">Effect.</param>
		/// <param name="name">Name.</param>
		/// <param name="value">Value to set.</param>
		/// <param name="errorIfNotFound">
		/// Determines whether error should be thrown if parameter is not found.
		/// If set to false, {<see cref="RetreiveParameterByName"/>} fails this method silently.
		/// </param>
		/// <exception cref="ArgumentNullException"><paramref name="effect"/> or <paramref name="name"/> is null.</exception> 
		/// <exception cref="MissingEffectParameterException"><paramref name="errorIfNotFound"/> is set to true and required parameter is not found in effect.</exception> 
		public static void SetParameterByName(Effect effect, string name, float value, bool errorIfNotFound)
		{
			EffectParameter parameter = RetreiveParameterByName(effect, name, errorIfNotFound);

			if (parameter != null)
			{
				parameter.SetValue(value);
			}
		}

		/// <summary>
		/// Sets parameter in given effect using its name.
		/// </summary>
		/// <param name="effect">Effect.</param>
		/// <param name="name">Name.</param>
		/// <param name="value">Value to set.</param>
		/// <param name="errorIfNotFound">
		/// Determines whether error should be thrown if parameter is not found.
		/// If set to false, {<see cref="RetreiveParameterByName"/>} fails this method silently.
		/// </param>
		/// <exception cref="ArgumentNullException"><paramref name="effect"/> or <paramref name="name"/> is null.</exception> 
		/// <exception cref="MissingEffectParameterException"><paramref name="errorIfNotFound"/> is set to true and required parameter is not found in effect.</exception> 
		public static void SetParameterByName(Effect effect, string name, Matrix value, bool errorIfNotFound)
		{
			EffectParameter parameter = RetreiveParameterByName(effect, name, errorIfNotFound);

			if (parameter != null)
			{
				parameter.SetValue(value);
			}
		}

		/// <summary>
		/// Sets parameter in given effect using its name.
		/// </summary>
		/// <param name="effect">Effect.</param>
		/// <param name="name">Name.</param>
		/// <param name="value">Value to set.</param>
		/// <param name="errorIfNotFound">
		/// Determines whether error should be thrown if parameter is not found.
		/// If set to false, {<see cref="RetreiveParameterByName"/>} fails this method silently.
		/// </param>
		/// <exception cref="ArgumentNullException"><paramref name="effect"/> or <paramref name="name"/> is null.</exception> 
		/// <exception cref="MissingEffectParameterException"><paramref name="errorIfNotFound"/> is set to true and required parameter is not found in effect.</exception> 
		public static void SetParameterByName(Effect effect, string name, Texture value, bool errorIfNotFound)
		{
			EffectParameter parameter = RetreiveParameterByName(effect, name, errorIfNotFound);

			if (parameter != null)
			{
				parameter.SetValue(value);
			}
		}

		/// <summary>
		/// Sets parameter array in given effect using its name.
		/// </summary>
		/// <param name="effect">Effect.</param>
		/// <param name="name">Name.</param>
		/// <param name="values">Values to set.</param>
		/// <param name="errorIfNotFound">
		/// Determines whether error should be thrown if parameter is not found.
		/// If set to false, {<see cref="RetreiveParameterByName"/>} fails this method silently.
		/// </param>
		/// <exception cref="ArgumentNullException"><paramref name="effect"/> or <paramref name="name"/> is null.</exception> 
		/// <exception cref="MissingEffectParameterException"><paramref name="errorIfNotFound"/> is set to true and required parameter is not found in effect.</exception> 
		public static void SetParameterByName(Effect effect, string name, Vector2[] values, bool errorIfNotFound)
		{
			// Values are checked before the lookup, so a null array throws even when the parameter
			// does not exist.
			if (values == null)
			{
				throw new ArgumentNullException("values");
			}

			EffectParameter parameter = RetreiveParameterByName(effect, name, errorIfNotFound);

			if (parameter != null)
			{
				parameter.SetValue(values);
			}
		}

		/// <summary>
		/// Sets parameter array in given effect using its name.
		/// </summary>
		/// <param name="effect">Effect.</param>
		/// <param name="name">Name.</param>
		/// <param name="values">Values to set.</param>
		/// <param name="errorIfNotFound">
		/// Determines whether error should be thrown if parameter is not found.
		/// If set to false, {<see cref="RetreiveParameterByName"/>} fails this method silently.
		/// </param>
		/// <exception cref="ArgumentNullException"><paramref name="effect"/> or <paramref name="name"/> is null.</exception> 
		/// <exception cref="MissingEffectParameterException"><paramref name="errorIfNotFound"/> is set to true and required parameter is not found in effect.</exception> 
		public static void SetParameterByName(Effect effect, string name, float[] values, bool errorIfNotFound)
		{
			if (values == null)
			{
				throw new ArgumentNullException("values");
			}

			EffectParameter parameter = RetreiveParameterByName(effect, name, errorIfNotFound);

			if (parameter != null)
			{
				parameter.SetValue(values);
			}
		}

		/// <summary>
		/// Retreives parameter from given effect using its semantic.
		/// </summary>
		/// <param name="effect">Effect.</param>
		/// <param name="semantic">Semantic.</param>
		/// <param name="errorIfNotFound">
		/// Determines whether error should be thrown if parameter is not found.
		/// If set to false, null should be returned.
		/// </param>
		/// <exception cref="ArgumentNullException"><paramref name="effect"/> or <paramref name="semantic"/> is null.</exception> 
		/// <exception cref="MissingEffectParameterException"><paramref name="errorIfNotFound"/> is set to true and required parameter is not found in effect.</exception> 
		public static EffectParameter RetreiveParameterBySemantic(Effect effect, string semantic, bool errorIfNotFound)
		{
			if (effect == null)
			{
				throw new ArgumentNullException("effect");
			}

			if (semantic == null)
			{
				throw new ArgumentNullException("semantic");
			}

			// GetParameterBySemantic returns null when no parameter carries the semantic. If
			// several parameters share it, only the one it returns is set.
			EffectParameter result = effect.Parameters.GetParameterBySemantic(semantic);

			if (result == null)
			{
				if (errorIfNotFound)
				{
					throw new MissingEffectParameterException(semantic);
				}
			}

			return result;
		}

		/// <summary>
		/// Sets parameter in given effect using its semantic.
		/// </summary>
		/// <param name="effect">Effect.</param>
		/// <param name="semantic">Semantic.</param>
		/// <param name="value">Value to set.</param>
		/// <param name="errorIfNotFound">
		/// Determines whether error should be thrown if parameter is not found.
		/// If set to false, {<see cref="RetreiveParameterBySemantic"/>} fails this method silently.
		/// </param>
		/// <exception cref="ArgumentNullException"><paramref name="effect"/> or <paramref name="semantic"/> is null.</exception> 
		/// <exception cref="MissingEffectParameterException"><paramref name="errorIfNotFound"/> is set to true and required parameter is not found in effect.</exception> 
		public static void SetParameterBySemantic(Effect effect, string semantic, bool value, bool errorIfNotFound)
		{
			EffectParameter parameter = RetreiveParameterBySemantic(effect, semantic, errorIfNotFound);

			if (parameter != null)
			{
				parameter.SetValue(value);
			}
		}

		/// <summary>
		/// Sets parameter in given effect using its semantic.
		/// </summary>
		/// <param name="effect">Effect.</param>
		/// <param name="semantic">Semantic.</param>
		/// <param name="value">Value to set.</param>
		/// <param name="errorIfNotFound">
		/// Determines whether error should be thrown if parameter is not found.
		/// If set to false, {<see cref="RetreiveParameterBySemantic"/>} fails this method silently.
		/// </param>
		/// <exception cref="ArgumentNullException"><paramref name="effect"/> or <paramref name="semantic"/> is null.</exception> 
		/// <exception cref="MissingEffectParameterException"><paramref name="errorIfNotFound"/> is set to true and required parameter is not found in effect.</exception> 
		public static void SetParameterBySemantic(Effect effect, string semantic, Vector4 value, bool errorIfNotFound)
		{
			EffectParameter parameter = RetreiveParameterBySemantic(effect, semantic, errorIfNotFound);

			if (parameter != null)
			{
				parameter.SetValue(value);
			}
		}

		/// <summary>
		/// Sets parameter in given effect using its semantic.
		/// </summary>
		/// <param name="effect">Effect.</param>
		/// <param name="semantic">Semantic.</param>
		/// <param name="value">Value to set.</param>
		/// <param name="errorIfNotFound">
		/// Determines whether error should be thrown if parameter is not found.
		/// If set to false, {<see cref="RetreiveParameterBySemantic"/>} fails this method silently.
		/// </param>
		/// <exception cref="ArgumentNullException"><paramref name="effect"/> or <paramref name="semantic"/> is null.</exception> 
		/// <exception cref="MissingEffectParameterException"><paramref name="errorIfNotFound"/> is set to true and required parameter is not found in effect.</exception> 
		public static void SetParameterBySemantic(Effect effect, string semantic, Vector3 value, bool errorIfNotFound)
		{
			EffectParameter parameter = RetreiveParameterBySemantic(effect, semantic, errorIfNotFound);

			if (parameter != null)
			{
				parameter.SetValue(value);
			}
		}

		/// <summary>
		/// Sets parameter in given effect using its semantic.
		/// </summary>
		/// <param name="effect">Effect.</param>
		/// <param name="semantic">Semantic.</param>
		/// <param name="value">Value to set.</param>
		/// <param name="errorIfNotFound">
		/// Determines whether error should be thrown if parameter is not found.
		/// If set to false, <see cref="RetreiveParameterBySemantic"/> fails this method silently.
		/// </param>
		/// <exception cref="ArgumentNullException"><paramref name="effect"/> or <paramref name="semantic"/> is null.</exception> 
		/// <exception cref="MissingEffectParameterException"><paramref name="errorIfNotFound"/> is set to true and required parameter is not found in effect.</exception> 
		public static void SetParameterBySemantic(Effect effect, string semantic, Vector2 value, bool errorIfNotFound)
		{
			EffectParameter parameter = RetreiveParameterBySemantic(effect, semantic, errorIfNotFound);

			if (parameter != null)
			{
				parameter.SetValue(value);
			}
		}

		/// <summary>
		/// Sets parameter in given effect using its semantic.
		/// </summary>
		/// <param name="effect">Effect.</param>
		/// <param name="semantic">Semantic.</param>
		/// <param name="value">Value to set.</param>
		/// <param name="errorIfNotFound">
		/// Determines whether error should be thrown if parameter is not found.
		/// If set to false, {<see cref="RetreiveParameterBySemantic"/>} fails this method silently.
		/// </param>
		/// <exception cref="ArgumentNullException"><paramref name="effect"/> or <paramref name="semantic"/> is null.</exception> 
		/// <exception cref="MissingEffectParameterException"><paramref name="errorIfNotFound"/> is set to true and required parameter is not found in effect.</exception> 
		public static void SetParameterBySemantic(Effect effect, string semantic, float value, bool errorIfNotFound)
		{
			EffectParameter parameter = RetreiveParameterBySemantic(effect, semantic, errorIfNotFound);

			if (parameter != null)
			{
				parameter.SetValue(value);
			}
		}

		/// <summary>
		/// Sets parameter in given effect using its semantic.
		/// </summary>
		/// <param name="effect">Effect.</param>
		/// <param name="semantic">Semantic.</param>
		/// <param name="value">Value to set.</param>
		/// <param name="errorIfNotFound">
		/// Determines whether error should be thrown if parameter is not found.
		/// If set to false, {<see cref="RetreiveParameterBySemantic"/>} fails this method silently.
		/// </param>
		/// <exception cref="ArgumentNullException"><paramref name="effect"/> or <paramref name="semantic"/> is null.</exception> 
		/// <exception cref="MissingEffectParameterException"><paramref name="errorIfNotFound"/> is set to true and required parameter is not found in effect.</exception> 
		public static void SetParameterBySemantic(Effect effect, string semantic, Matrix value, bool errorIfNotFound)
		{
			EffectParameter parameter = RetreiveParameterBySemantic(effect, semantic, errorIfNotFound);

			if (parameter != null)
			{
				parameter.SetValue(value);
			}
		}

		/// <summary>
		/// Sets parameter in given effect using its semantic.
		/// </summary>
		/// <param name="effect">Effect.</param>
		/// <param name="semantic">Semantic.</param>
		/// <param name="value">Value to set.</param>
		/// <param name="errorIfNotFound">
		/// Determines whether error should be thrown if parameter is not found.
		/// If set to false, {<see cref="RetreiveParameterBySemantic"/>} fails this method silently.
		/// </param>
		/// <exception cref="ArgumentNullException"><paramref name="effect"/> or <paramref name="semantic"/> is null.</exception> 
		/// <exception cref="MissingEffectParameterException"><paramref name="errorIfNotFound"/> is set to true and required parameter is not found in effect.</exception> 
		public static void SetParameterBySemantic(Effect effect, string semantic, Texture value, bool errorIfNotFound)
		{
			EffectParameter parameter = RetreiveParameterBySemantic(effect, semantic, errorIfNotFound);

			if (parameter != null)
			{
				parameter.SetValue(value);
			}
		}

		/// <summary>
		/// Sets parameter array in given effect using its semantic.
		/// </summary>
		/// <param name="effect">Effect.</param>
		/// <param name="semantic">Semantic.</param>
		/// <param name="values">Values to set.</param>
		/// <param name="errorIfNotFound">
		/// Determines whether error should be thrown if parameter is not found.
		/// If set to false, {<see cref="RetreiveParameterBySemantic"/>} fails this method silently.
		/// </param>
		/// <exception cref="ArgumentNullException"><paramref name="effect"/> or <paramref name="semantic"/> is null.</exception> 
		/// <exception cref="MissingEffectParameterException"><paramref name="errorIfNotFound"/> is set to true and required parameter is not found in effect.</exception> 
		public static void SetParameterBySemantic(Effect effect, string semantic, Vector2[] values, bool errorIfNotFound)
		{
			// As with the name-based array overloads, a null array throws before the semantic
			// lookup.
			if (values == null)
			{
				throw new ArgumentNullException("values");
			}

			EffectParameter parameter = RetreiveParameterBySemantic(effect, semantic, errorIfNotFound);

			if (parameter != null)
			{
				parameter.SetValue(values);
			}
		}

		/// <summary>
		/// Sets parameter array in given effect using its semantic.
		/// </summary>
		/// <param name="effect">Effect.</param>
		/// <param name="semantic">Semantic.</param>
		/// <param name="values">Values to set.</param>
		/// <param name="errorIfNotFound">
		/// Determines whether error should be thrown if parameter is not found.
		/// If set to false, {<see cref="RetreiveParameterBySemantic"/>} fails this method silently.
		/// </param>
		/// <exception cref="ArgumentNullException"><paramref name="effect"/> or <paramref name="semantic"/> is null.</exception> 
		/// <exception cref="MissingEffectParameterException"><paramref name="errorIfNotFound"/> is set to true and required parameter is not found in effect.</exception> 
		public static void SetParameterBySemantic(Effect effect, string semantic, float[] values, bool errorIfNotFound)
		{
			if (values == null)
			{
				throw new ArgumentNullException("values");
			}

			EffectParameter parameter = RetreiveParameterBySemantic(effect, semantic, errorIfNotFound);

			if (parameter != null)
			{
				parameter.SetValue(values);
			}
		}
	}
}
