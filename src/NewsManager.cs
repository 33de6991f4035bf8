/*
 * Fetches news two seconds after start and shows it as a scrolling ticker and a colored detail
 * text. isLoadingNews and successfullyLoadedNews decide what both text properties return, and each
 * state change rewrites both Text components. A failed request or an empty response retries after
 * five seconds. On success the ticker is re-anchored at its left edge and scrolled left in Update,
 * wrapping back to startPosition after a full pass.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

public class NewsManager : MonoBehaviour {

	#region Nested Classes
	[Serializable]
	public class NewsStory {
		public string title;
		public string detail;
		public string date;
		public NewsStory(string title, string detail, string date) {
			this.title = title;
			this.detail = detail;
			this.date = date;
		}
	}
	#endregion

	#region Variables

	public List<NewsStory> currentNews = new List<NewsStory>();
	public Text textNewsTicker;
	public Text textDetailedNews;
	/// <summary>
	/// X offset where the ticker begins on success and restarts after each pass, measured from the
	/// left-edge anchor set in SuccessfulLoadingNews.
	/// </summary>
	public float startPosition = 1920f;
	public float scrollSpeed = 100f;
	public float pulseDuration = 1f;
	public Color colorDate = Color.cyan;
	public Color colorTitle = Color.white;
	public Color colorDetails = Color.grey;

	private RectTransform m_newsTickerTransform;

	#endregion

	#region Properties

	// Status of news
	public bool isLoadingNews {
		get;
		private set;
	}
	public bool successfullyLoadedNews {
		get;
		private set;
	}

	// Separator
	private string separator {
		get {
			return " ---------- ";
		}
	}

	// Ticker Text
	public string tickerText {
		get {
			string output = string.Empty;

			if (isLoadingNews)
			{
				output = separator + "Loading News" + separator;
			}
			else if (!successfullyLoadedNews)
			{
				output = separator + "Failed to load news from server" + separator + "Will try again shortly" + separator;
			}
			else
			{
				// With titles A and B this yields " ---------- Latest News ---------- A ----------
				// B ---------- ".
				output = separator + "Latest News" + separator;

				foreach (NewsStory story in currentNews)
				{
					output += story.title + separator;
				}
			}

			return output;
		}
	}

	// Detailed Text
	public string detailedText {
		get {
			string output = string.Empty;

			if (isLoadingNews)
			{
				output = "Loading News...";
			}
			else if (!successfullyLoadedNews)
			{
				output = "Failed to load news from server...Will try again shortly";
			}
			else
			{
				// Each story adds its date, title and detail in separate rich-text color tags,
				// with a blank line between stories.
				output = "Latest News\n\n";

				for (int i = 0; i < currentNews.Count; i++)
				{
					string Hex;

					Hex = ColorExtensions.GetHex (colorDate);
					output += "<color=#" + Hex + ">" + currentNews[i].date + "</color>\n";
					Hex = ColorExtensions.GetHex (colorTitle);
					output += "<color=#" + Hex + ">" + currentNews[i].title + "</color>\n";
					Hex = ColorExtensions.GetHex (colorDetails);
					output += "<color=#" + Hex + ">" + currentNews[i].detail + "</color>\n\n";
				}
			}

			return output;
		}
	}

	// Caching components
	private RectTransform newsTickerTransform {
		get {
			if (m_newsTickerTransform == null)
			{
				m_newsTickerTransform = textNewsTicker.GetComponent<RectTransform>();
			}
			return m_newsTickerTransform;
		}
	}

	#endregion

	#region Methods
	// Use this for initialization
	void Start () {

		isLoadingNews = true;
		successfullyLoadedNews = false;
		textNewsTicker.text = tickerText;
		// While loading, the ticker is centered so the pulsing status text sits in the middle;
		// SuccessfulLoadingNews later moves the pivot to the left edge.
		newsTickerTransform.anchorMin = new Vector2(0.5f, 0.5f);
		newsTickerTransform.anchorMax = new Vector2(0.5f, 0.5f);
		newsTickerTransform.pivot = new Vector2(0.5f, 0.5f);
		newsTickerTransform.anchoredPosition = Vector2.zero;
		textDetailedNews.text = detailedText;
		Invoke ("LoadNews", 2f);
	}

	// Fetch news from server
	void LoadNews () {
		isLoadingNews = true;
		successfullyLoadedNews = false;
		StartCoroutine("GetNews");
	}
	
	// Update is called once per frame
	void Update () {
	
		if (isLoadingNews || !successfullyLoadedNews)
		{
			// PingPong bounces between 0 and pulseDuration. With a duration of 1, Time.time 1.5
			// gives 0.5, so alpha fades in and out over one second each way.
			textNewsTicker.SetAlpha(Mathf.PingPong (Time.time, pulseDuration) / pulseDuration);
		}
		else
		{
			// Moves left by scrollSpeed units per second, which is 100 by default.
			newsTickerTransform.anchoredPosition = new Vector2(newsTickerTransform.anchoredPosition.x - (scrollSpeed * Time.deltaTime), 0f);
			// When the news ticker has moved through the whole strip, reset the position to behind the screen.
			if (newsTickerTransform.anchoredPosition.x < -newsTickerTransform.sizeDelta.x)
			{
				// With the pivot on the left, an x below minus the text width means the whole
				// strip has passed the anchor.
				newsTickerTransform.anchoredPosition = new Vector2(startPosition, 0f);
			}
		}
	}

	void ErrorLoadingNews() {
		isLoadingNews = false;
		successfullyLoadedNews = false;
		textNewsTicker.text = tickerText;
		textDetailedNews.text = detailedText;
		// Loading restarts on its own, so a failure keeps retrying every five seconds.
		Invoke ("LoadNews", 5f);
	}

	void SuccessfulLoadingNews() {

		textNewsTicker.SetAlpha(1f);
		newsTickerTransform.anchorMin = new Vector2(0f, 0.5f);
		newsTickerTransform.anchorMax = new Vector2(0f, 0.5f);
		newsTickerTransform.pivot = new Vector2(0f, 0.5f);
		newsTickerTransform.anchoredPosition = new Vector2(startPosition, 0f);
		isLoadingNews = false;
		successfullyLoadedNews = true;
		textNewsTicker.text = tickerText;
		textDetailedNews.text = detailedText;
	}
	#endregion

	#region Coroutines
	IEnumerator GetNews() {
		string info = null;
		WWW info_get = null;
		string url = Config.PHP.GetNews;
		info_get = new WWW (url);
		yield return info_get;

		if (!String.IsNullOrEmpty (info_get.error))
		{
			ErrorLoadingNews();
			yield break;
		}
		else 
		{
			print ("Returned " + info_get.text);
			info = info_get.text;
			info = info.Trim ();
			// A body that is empty after trimming is treated as a failure and retried.
			if (info.Length == 0) {
				ErrorLoadingNews();
				yield break;
			}
			// Each line must hold title|detail|date. A line with fewer than three fields is
			// skipped. Stories are appended without
			// clearing, so a second successful load repeats the list.
			string[] lines = info.Split ('\n');
			for (int i = 0; i < lines.Length; i++)
			{
				// Fields past the third are ignored, so "A|B|C|D" gives title A, detail B and date
				// C.
				string[] part = lines[i].Split ('|');
				if (part.Length < 3)
					continue;
				currentNews.Add (new NewsStory(part[0], part[1], part[2]));
			}

			SuccessfulLoadingNews();
		}
	}
	#endregion
}
