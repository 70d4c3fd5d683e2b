/*
 * Static extension helpers used across the core: an in-place shuffle, SHA-256 hex hashing,
 * localized text lookup through the MvvmCross resx provider, and small string and culture checks.
 * The shuffle shares a single Random instance across calls.
 */
using MvvmCross;
using MvvmCross.Plugin.ResxLocalization;
using MvvmCross.ViewModels;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;

namespace TorriVo.Core
{
	public static class Tools
	{
		/// <summary>
		/// Fisher–Yates: walks n down from the end and swaps each slot with a random index in 0..n,
		/// so every order is equally likely given the generator; lists of 0 or 1 items are
		/// unchanged.
		/// </summary>
		public static void Shuffle<T>(this IList<T> list)
		{
			int n = list.Count;
			while (n > 1)
			{
				n--;
				int k = _rng.Next(n + 1);
				T value = list[k];
				list[k] = list[n];
				list[n] = value;
			}
		}

		/// <summary>
		/// Returns 64 uppercase hex characters without dashes; null or empty input yields an empty
		/// string instead of a hash.
		/// </summary>
		public static string GetSha256Hash(this string text)
		{
			if (String.IsNullOrEmpty(text))
			{
				return String.Empty;
			}

			using (var sha = new SHA256Managed())
			{
				byte[] textData = System.Text.Encoding.UTF8.GetBytes(text);
				byte[] hash = sha.ComputeHash(textData);
				return BitConverter.ToString(hash).Replace("-", String.Empty);
			}
		}


		/// <summary>
		/// Looks up name under the view model's type name; a missing text is logged and shown as
		/// "&lt;MISSING&gt;" instead of failing.
		/// </summary>
		public static string GetText(this MvxViewModel viewModel, string name)
		{
			var result = Mvx.IoCProvider.GetSingleton<MvxResxTextProvider>().GetText(null, viewModel.GetType().Name, name);

			if (string.IsNullOrEmpty(result))
			{
				Dlog.Error("Missing text for \"" + name + "\" in " + viewModel.GetType().Name);
				return "<MISSING>";
			}

			return result;
		}

		public static string GetText(string type, string name)
		{
			var result = Mvx.IoCProvider.GetSingleton<MvxResxTextProvider>().GetText(null, type, name);

			if (string.IsNullOrEmpty(result))
			{
				Dlog.Error("Missing text for \"" + name + "\" in shared texts");
				return "<MISSING>";
			}

			return result;
		}

		public static string FirstToUpper(this string input)
		{
			if (input == null) throw new ArgumentNullException("input");
			if (input == "") throw new ArgumentException("input cannot be empty", "input");
			// Uppercases only the first character, using the current culture; the rest is
			// unchanged.
			return input[0].ToString().ToUpper() + input.Substring(1);
		}

		public static bool IsRussianUI()
		{
			return CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == Lang.Ru;
		}


		// MARK:- Private

		private static readonly Random _rng = new Random();
	}
}
