/*
 * Wraps an API link string and treats two links as equal when their last URI segment matches, so
 * links with different hosts or path prefixes but the same final id compare equal. When new Uri
 * throws, the whole string is used as the id.
 */
using System;
using System.Linq;

namespace GalneNix.Models
{
	public struct ApiLink
	{
		public string Link { get; private set; }

		public ApiLink(string link) : this()
		{
			if (string.IsNullOrEmpty(link))
			{
				throw new ArgumentNullException("link has to be valid");
			}

			Link = link;
		}

		/// <summary>
		/// Null on either side gives false, but an empty string throws from the constructor.
		/// </summary>
		public static bool CompareLinksAsApiLinks(string firstLink, string secondLink)
		{
			if (firstLink == null || secondLink == null)
			{
				return false;
			}

			var linkOne = new ApiLink(firstLink);
			var linkTwo = new ApiLink(secondLink);

			return linkOne.Equals(linkTwo);
		}

		public override bool Equals(object obj)
		{
			var otherApiLink = obj as ApiLink?;
			if (!otherApiLink.HasValue)
			{
				var otherLink = obj as string;
				return otherLink != null && CompareLinks(otherLink);
			}

			return CompareLinks(otherApiLink.Value.Link);
		}

		private bool CompareLinks(string otherLink)
		{
			var idOfLink = GetIdFromLink(Link);
			var idOfOtherLink = GetIdFromLink(otherLink);

			return Equals(idOfLink, idOfOtherLink);
		}

		public static string GetIdFromLink(string link)
		{
			try
			{
				// strip id from api link
				return new Uri(link).Segments.Last();
			}
			catch (Exception)
			{
				return link;
			}
		}

		public override int GetHashCode()
		{
			return Link.GetHashCode();
		}

		public static implicit operator string(ApiLink apiLink)
		{
			return apiLink.Link;
		}
	}
}
