// GeoIp: a stand-in for the outside IP-geolocation service the site calls.
// Answers GET /xml/<ip> from a small shipped table of IP ranges (ranges.csv),
// in the same XML shape as the real service, every value wrapped in CDATA.
using System.Net;
using System.Text;

// Serves GET /xml/<ip> on a loopback port from the first IPv4 CIDR row of ranges.csv containing
// the address, with XML values in CDATA; other requests get 404, unmatched addresses a fail
// status.
int port = args.Length > 0 ? int.Parse(args[0]) : 18095;

// Rows: cidr,country,regionName,city,lat,lon ('#' lines are comments).
var rows = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "ranges.csv"))
    .Where(l => l.Trim().Length > 0 && !l.StartsWith('#'))
    .Select(l => l.Split(','))
    .ToList();

var listener = new HttpListener();
listener.Prefixes.Add($"http://127.0.0.1:{port}/");
listener.Start();
Console.WriteLine($"GeoIp stand-in listening on 127.0.0.1:{port}");

while (true)
{
    var ctx = listener.GetContext();
    var res = ctx.Response;
    string path = ctx.Request.Url!.AbsolutePath;
    if (ctx.Request.HttpMethod != "GET" || !path.StartsWith("/xml/"))
    {
        res.StatusCode = 404;
        res.Close();
        continue;
    }
    string ip = Uri.UnescapeDataString(path.Substring(5));
    string[]? row = rows.FirstOrDefault(r => InRange(ip, r[0]));
    string body = row == null
        ? $"<status>{C("fail")}</status><message>{C("reserved range")}</message>"
        : $"<status>{C("success")}</status><country>{C(row[1])}</country>" +
          $"<regionName>{C(row[2])}</regionName><city>{C(row[3])}</city>" +
          $"<lat>{C(row[4])}</lat><lon>{C(row[5])}</lon>";
    byte[] bytes = Encoding.UTF8.GetBytes(
        $"<?xml version=\"1.0\" encoding=\"UTF-8\"?><query>{body}<query>{C(ip)}</query></query>");
    res.ContentType = "text/xml; charset=utf-8";
    res.ContentLength64 = bytes.Length;
    res.OutputStream.Write(bytes);
    res.Close();
}

static string C(string v) => "<![CDATA[" + v.Replace("]]>", "]]]]><![CDATA[>") + "]]>";

static uint? V4(string s) =>
    IPAddress.TryParse(s, out var a) && a.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork
    && s.Count(ch => ch == '.') == 3
        ? (uint)IPAddress.NetworkToHostOrder(BitConverter.ToInt32(a.GetAddressBytes()))
        : null;

static bool InRange(string ip, string cidr)
{
    var parts = cidr.Split('/');
    uint? addr = V4(ip), net = V4(parts[0]);
    int bits = int.Parse(parts[1]);
    uint mask = bits == 0 ? 0 : uint.MaxValue << (32 - bits);
    return addr != null && net != null && (addr & mask) == (net & mask);
}
