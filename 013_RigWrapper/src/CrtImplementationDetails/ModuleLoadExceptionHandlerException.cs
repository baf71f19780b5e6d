/*
 * Extends the module load exception with a second, nested exception that sits beside the primary
 * one held as InnerException. The nested exception is serialized under the key "NestedException".
 * GetObjectData writes it after the base data, and the serialization constructor reads it back
 * after the base constructor has restored the rest. ToString writes the type, message, primary
 * text and nested text between start and end markers.
 */
using System;
using System.Runtime.Serialization;
using System.Security;

namespace CrtImplementationDetails
{
	
	[Serializable]
	internal class ModuleLoadExceptionHandlerException : ModuleLoadException
	{
		/// <summary>
		/// Placeholders: {0} is the type, {1} the message, {2} the primary (inner) exception text
		/// and {3} the nested exception text.
		/// </summary>
		private const string formatString = "\n{0}: {1}\n--- Start of primary exception ---\n{2}\n--- End of primary exception ---\n\n--- Start of nested exception ---\n{3}\n--- End of nested exception ---\n";

		private System.Exception _nestedException;

		protected ModuleLoadExceptionHandlerException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			NestedException = (System.Exception)info.GetValue("NestedException", typeof(System.Exception));
		}

		public ModuleLoadExceptionHandlerException(string message, System.Exception innerException, System.Exception nestedException) : base(message, innerException)
		{
			NestedException = nestedException;
		}

		public System.Exception NestedException
		{
			get
			{
				return _nestedException;
			}
			set
			{
				_nestedException = value;
			}
		}

		public override string ToString()
		{
			// A missing inner or nested exception prints as an empty section rather than failing,
			// so both marker pairs still appear.
			var value = InnerException == null ? string.Empty : InnerException.ToString();
			var value2 = NestedException == null ? string.Empty : NestedException.ToString();
			object[] args =
			{
				GetType(),
				Message ?? string.Empty,
				value ?? string.Empty,
				value2 ?? string.Empty
			};
			return string.Format(formatString, args);
		}

		[SecurityCritical]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			info.AddValue("NestedException", NestedException, typeof(System.Exception));
		}
	}
}
