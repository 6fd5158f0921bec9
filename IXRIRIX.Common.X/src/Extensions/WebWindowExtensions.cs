/*
 * Drives a web window from C#. ShowUrl navigates, polls the URL and completes a task when a
 * callback accepts a URL or the window goes away. The field helpers all end in SendFromCSharp,
 * which calls the page function "ws.sendFromCSharp" with the target name first. SendFromCSharpAs
 * converts that string reply into the requested type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MyWebWindow.Extensions;
using MyWebWindow.Misc;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXRIRIX.Common.Graphics;
using IXRIRIX.Common.Platform;
using WebWindow = MyWebWindow.WebWindow;

namespace IXRIRIX.Common.X.Extensions
{
	public static class WebWindowExtensions
	{
		public static Task<bool> ShowUrl(this WebWindow wnd, string url, Func<string, bool> urlChangedCallback)
		{
			// Continuations run asynchronously, so awaiting code does not run inline inside the UI
			// callback or the Gone handler.
			var tcs = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
			wnd.NativeWebWindow.CenterScreen();
			var browser = wnd.NativeWebWindow.Browser;
			var ct = new CancellationTokenSource();
			Task.Run(async () =>
			{
				// prevUrl starts empty, so the first non-null URL triggers the callback. After
				// that, only changes do, checked about once a second on the UI thread.
				var prevUrl = "";
				while (!ct.IsCancellationRequested)
				{
					await UiContext.ExecuteUiNonblockingAsync(() =>
					{
						string currentUrl = wnd?.NativeWebWindow.Browser.Url;
						if (wnd != null && currentUrl != null && currentUrl != prevUrl)
						{
							prevUrl = currentUrl;
							// A true return stops polling, completes with true and closes the
							// window. Because TrySetResult is used, the Gone handler's later false
							// is ignored.
							if (urlChangedCallback.Invoke(currentUrl))
							{
								ct.Cancel();
								tcs.TrySetResult(true); 
								wnd.Close();
							}
						}
						return Task.FromResult(true);
					});
					await Task.Delay(1000);
				}
			}, ct.Token);
			
			browser.Navigate(url);
			wnd.Show();
			
			// If the window closes first, polling stops and the task completes with false.
			// Clearing wnd makes any pending poll skip the callback.
			wnd.NativeWebWindow.Gone += (e, args) =>
			{
				ct.Cancel();
				wnd = null;
				tcs.TrySetResult(false);
			};
			return tcs.Task;
		}

		public static void Post(this WebWindow w, Action a, TimeSpan? when = null)
		{
			// Runs after the optional delay on a pool thread, then hands the action to the UI
			// thread. Without when, it is still queued rather than run inline.
			Task.Run(async () =>
			{
				if (when != null)
				{
					await Task.Delay(when.Value).ConfigureAwait(false);
				}

				w.ExecuteOnUiThread(a);
			});
		}

		public static T GetFieldValueAs<T>(this WebWindow w, string field)
		{
			return w.GetFieldPropertyAs<T>(field, "value");
		}

		public static void SetFieldValue(this WebWindow w, string field, object value)
		{
			w.SetFieldProperty(field, "value", value);
		}

		public static T GetFieldPropertyAs<T>(this WebWindow w, string field, string property)
		{
			return w.SendFromCSharpAs<T>(field, new {get = property});
		}

		public static void SetVisible(this WebWindow w, string field, bool visible)
		{
			w.SetFieldProperty(field, "visible", visible);
		}

		public static void SetFieldProperty(this WebWindow w, string field, string property, object value)
		{
			w.SendFromCSharp(field, new {set = property, value});
		}

		/// <summary>
		/// An empty reply or "null" gives default(T). For bool, "true"/"false" parse directly and
		/// integers map to nonzero, so "1" gives true. Anything else throws. Strings and value
		/// types use Convert.ChangeType, and other types are JSON-deserialized.
		/// </summary>
		public static T SendFromCSharpAs<T>(this WebWindow w, string name, params object[] paramz)
		{
			var p = SendFromCSharp(w, name, paramz);
			if (string.IsNullOrEmpty(p) || p.Equals("null"))
			{
				return default(T);
			}

			if (typeof(T) == typeof(bool))
			{
				if (bool.TryParse(p, out var boolRes))
				{
					return (T) (object) boolRes;
				}
				if (int.TryParse(p, out var intRes))
				{
					return (T) (object) (intRes != 0);
				}

				throw new InvalidOperationException("Wrong bool");
			}
			if (typeof(T) == typeof(JArray))
			{
				return (T)(object)JArray.Parse(p);
			}
			if (typeof(T) == typeof(string) || typeof(T).IsValueType)
			{
				return (T) Convert.ChangeType(p, typeof(T));
			}

			return JsonConvert.DeserializeObject<T>(p);
		}

		public static string SendMultipleFromCSharp(this WebWindow w, IEnumerable<KeyValuePair<string, object[]>> paramz)
		{
			// Each pair becomes one "ws.sendFromCSharp" call with its key prepended, all sent in a
			// single InvokeMultiple.
			return w.InvokeMultiple(paramz.Select(s =>
			{
				var p = new List<object>(s.Value.Length + 1);
				p.Add(s.Key);
				p.AddRange(s.Value);
				return new KeyValuePair<string, object[]>("ws.sendFromCSharp", p.ToArray());
			}));
		}

		public static string SendFromCSharp(this WebWindow w, string name, params object[] paramz)
		{
			// For example, SetFieldProperty("name", "value", x) invokes "ws.sendFromCSharp" with
			// arguments "name" and { set = "value", value = x }.
			var p = new List<object>(paramz.Length + 1);
			p.Add(name);
			p.AddRange(paramz);
			return w.Invoke("ws.sendFromCSharp", p.ToArray());
		}
	}
}
