// Stand-in for the vendor's licence server, which can't be had here: it refuses every request.
using System;
using System.Data;
using System.Net;

class Program
{
    static void Main(string[] args)
    {
        string prefix = args.Length > 0 ? args[0] : "http://localhost:8085/";
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add(prefix);
        listener.Start();
        Console.WriteLine("Stand-in for the vendor's licence server, refusing every request on " + prefix);
        while (true)
        {
            HttpListenerContext context = listener.GetContext();
            string method = context.Request.Url.Segments[context.Request.Url.Segments.Length - 1];
            DataSet reply = new DataSet();
            DataTable result = reply.Tables.Add("Result");
            result.Columns.Add("Status");
            result.Columns.Add("Message");
            result.Rows.Add("False", method + " refused by the licence-server stand-in");
            reply.WriteXml(context.Response.OutputStream);
            context.Response.Close();
        }
    }
}
