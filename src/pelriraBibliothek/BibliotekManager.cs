using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace WelteRix.pelriraBibliothek
{
	/// <summary>
	/// Client of the online library: signs in, checks the subscription, lists the songs for a search text
	/// page by page (15 to a page) and downloads their files. It keeps the session, the search text and the
	/// page between calls. The server's base address is the setting WELTERIX_LIBRARY_URL.
	/// </summary>
	public class BibliotekManager
	{
		private HttpClient client = new HttpClient();
		private String session;
		private String query = "";
		private int curPage;
		private int pages;

		private String getBaseURL()
		{
			return Environment.GetEnvironmentVariable("WELTERIX_LIBRARY_URL");
		}

		/// <summary>
		/// Null when the user is signed in, otherwise the reason it failed.
		/// </summary>
		public async Task<String> performLogin(String user, String password)
		{
			try
			{
				var form = new FormUrlEncodedContent(new Dictionary<String, String> { ["user"] = user, ["password"] = password });
				HttpResponseMessage response = await client.PostAsync(getBaseURL() + "login", form);
				String answer = await response.Content.ReadAsStringAsync();
				if (!response.IsSuccessStatusCode)
				{
					return answer;
				}
				session = answer;
				return null;
			}
			catch (Exception e)
			{
				return e.Message;
			}
		}

		public async Task<bool> checkSubscription()
		{
			HttpResponseMessage response = await client.GetAsync(getBaseURL() + "subscription?session=" + session);
			return response.IsSuccessStatusCode && await response.Content.ReadAsStringAsync() == "active";
		}

		/// <summary>
		/// Forgets the session, so nothing more can be fetched with it.
		/// </summary>
		public void logout()
		{
			session = null;
		}

		public void setQuery(String query)
		{
			this.query = query ?? "";
		}

		public void resetPage()
		{
			curPage = 0;
		}

		/// <summary>
		/// The file names ("*.pelrira") on the current page, at most 15.
		/// </summary>
		public async Task<List<String>> getSongList()
		{
			String answer = await client.GetStringAsync(getBaseURL() + "songs?session=" + session + "&query=" + Uri.EscapeDataString(query) + "&page=" + curPage);
			List<String> lines = answer.Split('\n').ToList();
			pages = int.Parse(lines[0]) - 1;
			return lines.Skip(1).Where(line => line.Length > 0).ToList();
		}

		/// <summary>
		/// The address of one of the library's files (a song or its thumbnail), with the session.
		/// </summary>
		public Uri getURLFile(String name)
		{
			return new Uri(getBaseURL() + "files/" + Uri.EscapeDataString(name) + "?session=" + session);
		}

		public int getCurPage()
		{
			return curPage;
		}

		/// <summary>
		/// The index of the last page.
		/// </summary>
		public int getPages()
		{
			return pages;
		}

		public void previousPage()
		{
			if (curPage > 0)
			{
				curPage--;
			}
		}

		public void nextPage()
		{
			if (curPage < pages)
			{
				curPage++;
			}
		}

		/// <summary>
		/// The file's bytes, or null when the server refuses it; a copy is saved at savePath when one is given.
		/// </summary>
		public async Task<byte[]> downloadFile(String url, String savePath)
		{
			HttpResponseMessage response = await client.GetAsync(new Uri(url));
			if (!response.IsSuccessStatusCode)
			{
				return null;
			}
			byte[] file = await response.Content.ReadAsByteArrayAsync();
			if (savePath != null)
			{
				File.WriteAllBytes(savePath, file);
			}
			return file;
		}
	}
}
