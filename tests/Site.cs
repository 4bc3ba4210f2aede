// 以 README 的啟動指令 (run.sh) 在空閒埠與自己的資料庫上啟動網站, 並像瀏覽器一樣操作頁面
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

/// <summary>
/// Each instance runs its own copy of the site in a fresh temporary folder, which is deleted on
/// Dispose.
/// </summary>
public class Site : IDisposable
{
  private readonly Process server;
  private readonly string root = Path.Combine(Path.GetTempPath(), "portal-" + Guid.NewGuid().ToString("N"));
  public readonly string Url;

  public Site()
  {
    // This assumes the test output folder sits four levels below the repository root.
    string repo = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../.."));
    Directory.CreateDirectory(root);
    foreach (string file in new[] { "MainPage.aspx", "MainPage.aspx.cs", "web.config" })
    {
      File.Copy(Path.Combine(repo, "src", file), Path.Combine(root, file));
    }
    // Port 0 makes the operating system pick a free port. The listener is stopped so that run.sh
    // can bind that port.
    TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
    listener.Start();
    int port = ((IPEndPoint)listener.LocalEndpoint).Port;
    listener.Stop();
    Url = string.Format("http://127.0.0.1:{0}/", port);
    ProcessStartInfo start = new ProcessStartInfo("bash", Path.Combine(repo, "run.sh") + " " + port) { RedirectStandardOutput = true, RedirectStandardError = true };
    // ROOT points run.sh at the copied pages rather than at the repository's src folder.
    start.Environment["ROOT"] = root;
    server = Process.Start(start);
    // Reading the redirected output asynchronously keeps the pipes from filling up and stalling
    // the server.
    server.BeginOutputReadLine();
    server.BeginErrorReadLine();
    using (HttpClient probe = new HttpClient())
    {
      // The loop polls every 500 ms. Connection failures surface from Result as AggregateException
      // and are retried. The assert fails the fixture after three minutes or as soon as the server
      // process exits.
      for (DateTime until = DateTime.Now.AddMinutes(3); ; System.Threading.Thread.Sleep(500))
      {
        try
        {
          if (probe.GetAsync(Url + "SignIn.axd?id=hq").Result.IsSuccessStatusCode) break;
        }
        catch (AggregateException) { }
        Assert.True(DateTime.Now < until && !server.HasExited, "the site did not start");
      }
    }
  }

  public void Dispose()
  {
    // Kill(true) ends the whole process tree, because bash starts the server as a child.
    server.Kill(true);
    server.WaitForExit();
    Directory.Delete(root, true);
  }
}

// 一位已登入的使用者: 保留 Cookie 與最後一頁的表單欄位
public class Browser
{
  private readonly Site site;
  /// <summary>
  /// The cookie container keeps the session cookie, so the Session value set at sign-in lasts for
  /// later requests.
  /// </summary>
  private readonly HttpClient http = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() });
  public string Html;

  public Browser(Site site, string user)
  {
    this.site = site;
    // SignIn.axd stores the user in Session and redirects, and HttpClient follows the redirect, so
    // Html starts as MainPage.aspx.
    Html = http.GetStringAsync(site.Url + "SignIn.axd?id=" + user).Result;
  }

  public string Get(string path)
  {
    return Html = http.GetStringAsync(site.Url + path).Result;
  }

  // 回傳: 頁面現有的欄位 (隱藏欄位與下拉選單的選擇) 加上 changes
  public string PostBack(string target, string argument, params string[] changes)
  {
    Dictionary<string, string> form = new Dictionary<string, string>();
    // The pattern expects name, id, value in that order, as WebForms writes hidden fields.
    foreach (Match m in Regex.Matches(Html, "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]*\" value=\"([^\"]*)\""))
      form[m.Groups[1].Value] = WebUtility.HtmlDecode(m.Groups[2].Value);
    // The lazy match pairs each select with the first selected option after it.
    foreach (Match m in Regex.Matches(Html, "<select name=\"([^\"]+)\".*?<option selected=\"selected\" value=\"([^\"]*)\"", RegexOptions.Singleline))
      form[m.Groups[1].Value] = WebUtility.HtmlDecode(m.Groups[2].Value);
    form["__EVENTTARGET"] = target;
    form["__EVENTARGUMENT"] = argument;
    for (int i = 0; i < changes.Length; i += 2)
      form[changes[i]] = changes[i + 1];
    HttpResponseMessage response = http.PostAsync(site.Url + "MainPage.aspx", new FormUrlEncodedContent(form)).Result;
    Html = response.Content.ReadAsStringAsync().Result;
    Assert.True(response.IsSuccessStatusCode, Html);
    return Html;
  }

  public string PageMethod(string name, string json)
  {
    // Page-method replies are returned but never stored in Html, so PostBack keeps using the last
    // page.
    return http.PostAsync(site.Url + "MainPage.aspx/" + name, new StringContent(json, Encoding.UTF8, "application/json")).Result.Content.ReadAsStringAsync().Result;
  }

  // 頁面中自 from 到其後第一個 to 的一段
  public string Section(string from, string to)
  {
    int start = Html.IndexOf(from);
    Assert.True(start >= 0, from + " not in page");
    // The end marker is searched only from the start marker onward.
    return Html.Substring(start, Html.IndexOf(to, start) - start);
  }

  // 表格 (依 id) 各列各格的文字
  public List<string[]> Grid(string id)
  {
    // For each row, the text of every td or th cell is taken with its tags removed and its
    // entities decoded.
    return Regex.Matches(Section("id=\"" + id + "\"", "</table>"), "<tr[^>]*>(.*?)</tr>", RegexOptions.Singleline)
      .Select(row => Regex.Matches(row.Groups[1].Value, "<t[dh][^>]*>(.*?)</t[dh]>", RegexOptions.Singleline)
        .Select(cell => WebUtility.HtmlDecode(Regex.Replace(cell.Groups[1].Value, "<[^>]+>", ""))).ToArray()).ToList();
  }
}
