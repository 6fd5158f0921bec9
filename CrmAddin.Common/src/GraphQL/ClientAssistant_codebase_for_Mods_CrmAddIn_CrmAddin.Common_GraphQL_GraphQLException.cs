using System;
using System.Runtime.Serialization;

namespace CrmAddin.Common.GraphQL
{
	[Serializable]
	public class GraphQLException : Exception
	{
		/// <summary>
		/// Ошибки GraphQL
		/// </summary>
		public GraphQLError[] Errors { get; }

		/// <summary>
		/// Default constructor
		/// </summary>
		public GraphQLException()
		{
		}

		/// <summary>
		/// Initializes a new instance of GraphQLException with the specified error message.
		/// </summary>
		/// <param name="errorMessage">The error message.</param>
		public GraphQLException(string errorMessage) : base(errorMessage)
		{
			// A message-only exception gets an empty array. The default and serialization
			// constructors leave Errors null.
			Errors = Array.Empty<GraphQLError>();
		}

		/// <summary>
		/// Initializes a new instance of GraphQLException with one or more specified errors.
		/// </summary>
		/// <param name="errors">The GraphQL errors of this exception.</param>
		public GraphQLException(GraphQLError[] errors) : base(
			errors.Length == 1
				? errors[0].Message
				: "Multiple errors occurred.")
		{
			// The array is stored as passed. An empty array also gets the generic message, since
			// only exactly one error supplies its own. A null array throws when its Length is read
			// for the base message.
			Errors = errors;
		}

		/// <summary>
		/// Initializes a new instance of GraphQLException with the specified serialization info and context.
		/// </summary>
		/// <param name="info">The serialization info.</param>
		/// <param name="context">The serialization context.</param>
		protected GraphQLException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}
}
