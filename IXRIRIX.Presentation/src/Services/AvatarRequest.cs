/*
 * Represents one avatar lookup by phone search text, with an opaque tag. Its identity is a
 * per-instance GUID.
 */
using System;
using IXRIRIX.Common;
using IXRIRIX.Common.Extensions;
using IXRIRIX.Domain.Models;

namespace IXRIRIX.Presentation.Services
{
	public class AvatarRequest
	{
		public string Id { get; } = Guid.NewGuid().ToString();

		public string SearchByTel { get; set; }
		public object Tag { get; set; }

		public override bool Equals(object obj)
		{
			// A null or non-AvatarRequest argument yields a null Id, which never matches, so the
			// result is false.
			return Id == (obj as AvatarRequest)?.Id;
		}

		public override int GetHashCode()
		{
			return Id.GetHashCode();
		}
	}
}
