/*
 * Sends raw HTTP requests to the shared web site fixture and checks the JSON envelope its item
 * controllers answer: content or contents, total, and an errors array of field and defaultMessage
 * entries. Send issues a GET when there is no body and a POST otherwise. It turns any non-200
 * reply into an object holding only the status code, so refused requests can be asserted like
 * answers. The tests cover CRUD, validation and repository errors, paging, calls redirected by the
 * W-Target header, flex actions, uploads with size and type limits, and the anti-forgery checks on
 * the secureitems routes.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json.Linq;
using Xunit;

namespace PrileTor.Tests
{
    /// <summary>
    /// The "Web" collection shares one WebSite fixture and keeps its classes from running in
    /// parallel; items created here stay stored, so list counts are compared relative to each other
    /// rather than to fixed numbers.
    /// </summary>
    [Collection("Web")]
    public class WebControllerTests : IDisposable
    {
        private readonly string address;
        private readonly string uploads;

        public WebControllerTests(WebSite site)
        {
            address = site.Address;
            uploads = site.Uploads;
        }

        public void Dispose()
        {
            // Stored uploads carry a prefix and an underscore before the original name, so
            // "*_name" matches every copy this class wrote.
            foreach (string name in new[] { "up.txt", "UP.TXT", "new.txt", "a.txt" })
                foreach (string file in Directory.GetFiles(uploads, "*_" + name))
                    File.Delete(file);
        }

        private JObject Send(string path, string json = null, string target = null, HttpContent content = null, string token = null, string cookie = null)
        {
            // UseCookies is off so that a Cookie header can be set by hand for the anti-forgery
            // test; each request uses a new client.
            using (var client = new HttpClient(new HttpClientHandler { UseCookies = false }))
            {
                var request = new HttpRequestMessage(json == null && content == null ? HttpMethod.Get : HttpMethod.Post, address + path);
                // Explicit content, such as a multipart form, takes precedence over json.
                request.Content = content ?? (json == null ? null : new StringContent(json, Encoding.UTF8, "application/json"));
                // W-Target names a repository method to run instead of the route's default, when
                // the controller allows redirection.
                if (target != null)
                    request.Headers.Add("W-Target", target);
                if (token != null)
                    request.Headers.Add("__RequestVerificationToken", token);
                if (cookie != null)
                    request.Headers.Add("Cookie", cookie);
                var response = client.SendAsync(request).Result;
                string text = response.Content.ReadAsStringAsync().Result;
                // Only a 200 reply is parsed; any other status becomes an object with just
                // "status", which the anti-forgery test reads.
                return response.StatusCode == HttpStatusCode.OK ? JObject.Parse(text) : new JObject { ["status"] = (int)response.StatusCode };
            }
        }

        private int CreateItem(string name, string layout = null)
        {
            // Layout is always sent; when it is not given, it goes out as a JSON null.
            return (int)Send("items/create", new JObject { ["Name"] = name, ["Layout"] = layout }.ToString())["content"]["Id"];
        }

        [Fact]
        public void CreateAnswersTheStoredObject()
        {
            var created = Send("items/create", "{\"Name\":\"pen\"}");
            Assert.True((int)created["content"]["Id"] > 0);
            Assert.Equal("pen", (string)created["content"]["Name"]);
            Assert.Equal(JTokenType.Null, created["errors"].Type);
        }

        [Fact]
        public void AnInvalidObjectAnswersTheModelStateErrorsPerField()
        {
            var errors = Send("items/create", "{\"Name\":\"\"}")["errors"];
            Assert.Equal("Name", (string)errors.Single()["field"]);
            // The message is model validation's default text for the required Name field.
            Assert.Equal("The Name field is required.", (string)errors.Single()["defaultMessage"]);
        }

        [Fact]
        public void ARepositoryFailureAnswersTheExceptionError()
        {
            // Updating an id that has not been created fails in the repository and is reported
            // under the "exception" field with null content.
            var answer = Send("items/update", "{\"Id\":100000,\"Name\":\"none\"}");
            Assert.Equal("exception", (string)answer["errors"].Single()["field"]);
            Assert.Equal(JTokenType.Null, answer["content"].Type);
        }

        [Fact]
        public void ReadUpdateAndDelete()
        {
            int id = CreateItem("cup");
            Assert.Equal("cup", (string)Send("items/read/" + id)["content"]["Name"]);
            Assert.Equal("mug", (string)Send("items/update", new JObject { ["Id"] = id, ["Name"] = "mug" }.ToString())["content"]["Name"]);
            Assert.Equal("mug", (string)Send("items/read/" + id)["content"]["Name"]);
            Send("items/delete", new JObject { ["Id"] = id, ["Name"] = "mug" }.ToString());
            // After deletion, reading the same id still answers 200, with null content.
            Assert.Equal(JTokenType.Null, Send("items/read/" + id)["content"].Type);
        }

        [Fact]
        public void ListAnswersAPageAndTheTotal()
        {
            CreateItem("a");
            CreateItem("b");
            var all = Send("items/list", "{}");
            var page = Send("items/list", "{\"size\":1,\"page\":2}");
            // Page 2 of size 1 must be the full list's second item, and total must equal the full
            // list's length.
            Assert.Equal(all["contents"].Count(), (int)page["total"]);
            Assert.Equal(all["contents"][1]["Id"], page["contents"].Single()["Id"]);
        }

        [Fact]
        public void WTargetCallsTheNamedRepositoryMethodWhenRedirectionIsOn()
        {
            int id = CreateItem("target");
            // Posted to create but redirected to Update, the existing item keeps its id.
            var updated = Send("items/create", new JObject { ["Id"] = id, ["Name"] = "updated" }.ToString(), "Update");
            Assert.Equal(id, (int)updated["content"]["Id"]);
            Assert.Equal("updated", (string)Send("items/read/" + id, target: "Read")["content"]["Name"]);
            // An unknown target answers null content rather than an error.
            Assert.Equal(JTokenType.Null, Send("items/read/" + id, target: "Missing")["content"].Type);
            var list = Send("items/list", "{}", "List");
            Assert.Equal(list["contents"].Count(), (int)list["total"]);
            // Redirected to ListAll, the call fails and is reported under "Exception".
            Assert.Equal("Exception", (string)Send("items/list", "{}", "ListAll")["errors"].Single()["field"]);
        }

        [Fact]
        public void WTargetIsIgnoredWhenRedirectionIsOff()
        {
            int id = CreateItem("plain");
            // secureitems ignores W-Target, so the read with target "Missing" still works, on the
            // item created through items.
            Assert.Equal("plain", (string)Send("secureitems/read/" + id, target: "Missing")["content"]["Name"]);
            var list = Send("secureitems/list", "{}", "Missing");
            Assert.Equal(list["contents"].Count(), (int)list["total"]);
        }

        [Fact]
        public void FlexActionsAnswerTheEntitysFlexSpec()
        {
            int id = CreateItem("flex");
            int text = CreateItem("txt", "text");
            // A plain item's spec holds its Id, name, "object", "item", six empty strings, the
            // name again and null; an item with Layout "text" answers one sentence.
            Assert.Equal(new JArray(id, "flex", "object", "item", "", "", "", "", "", "", "flex", null), Send("items/readflex/" + id)["content"]["items"]);
            Assert.Equal(new JArray(text + " is txt"), Send("items/readflex/" + text)["content"]["items"]);
            var list = Send("items/listflex");
            // The list's flex items hold ten more entries than the total, and entry 3 is "object".
            Assert.Equal((int)list["total"] + 10, list["content"]["items"].Count());
            Assert.Equal("object", (string)list["content"]["items"][3]);
        }

        /// <summary>
        /// fields are given as name, value pairs; the file part is size bytes of 'x' under the form
        /// name "file".
        /// </summary>
        private static MultipartFormDataContent Form(string fileName, int size, params string[] fields)
        {
            var form = new MultipartFormDataContent();
            for (int i = 0; i < fields.Length; i += 2)
                form.Add(new StringContent(fields[i + 1]), fields[i]);
            form.Add(new ByteArrayContent(Enumerable.Repeat((byte)'x', size).ToArray()), "file", fileName);
            return form;
        }

        [Fact]
        public void UploadStoresAnAllowedFileUnderItsOwnNameAndCallsSaveFileRecord()
        {
            int id = CreateItem("file");
            string stored = (string)Send("items/upload", content: Form("up.txt", 10, "key", id.ToString()))["content"];
            // The stored name keeps the original after an underscore prefix, and the item named by
            // key records it as FileName.
            Assert.EndsWith("_up.txt", stored);
            Assert.Equal(stored, (string)Send("items/read/" + id)["content"]["FileName"]);
            string again = (string)Send("items/upload", content: Form("up.txt", 5, "key", CreateItem("other").ToString()))["content"];
            // A second upload of the same name gets a different stored name, so the first file
            // keeps its 10 bytes.
            Assert.NotEqual(stored, again);
            Assert.Equal(10, new FileInfo(Path.Combine(uploads, stored)).Length);
            // An upper-case name and extension are kept as sent and still accepted.
            Assert.EndsWith("_UP.TXT", (string)Send("items/upload", content: Form("UP.TXT", 10, "key", id.ToString()))["content"]);
        }

        [Fact]
        public void UploadRefusesAFileTooBigOrOfAnExtensionNotAllowed()
        {
            int id = CreateItem("file");
            // 2000 bytes are refused for size where 10 bytes passed, and .exe is refused by type;
            // after both refusals the item still has no FileName.
            Assert.Equal("big.txt file size exceeded limit.", (string)Send("items/upload", content: Form("big.txt", 2000, "key", id.ToString()))["errors"].Single()["defaultMessage"]);
            Assert.Equal("run.exe file type is not allowed.", (string)Send("items/upload", content: Form("run.exe", 10, "key", id.ToString()))["errors"].Single()["defaultMessage"]);
            Assert.Equal(JTokenType.Null, Send("items/read/" + id)["content"]["FileName"].Type);
        }

        [Fact]
        public void FileContentActionsValidateAndSave()
        {
            // Item fields and the file come in the same form, and the new item records the stored
            // file name.
            var created = Send("items/createfilecontent", content: Form("new.txt", 10, "Name", "doc"));
            Assert.EndsWith("_new.txt", (string)created["content"]["FileName"]);
            int id = (int)created["content"]["Id"];
            Assert.Equal("doc2", (string)Send("items/updatefilecontent", content: Form("new.txt", 10, "Id", id.ToString(), "Name", "doc2"))["content"]["Name"]);
            // An empty Name fails validation, and the first error names that field.
            Assert.Equal("Name", (string)Send("items/createfilecontent", content: Form("new.txt", 10, "Name", ""))["errors"].First()["field"]);
        }

        [Fact]
        public void TheAntiForgeryControllerRefusesChangesWithoutAValidTokenPairAndAcceptsThemWithOne()
        {
            int id = CreateItem("guarded");
            // With no token, a forged token and cookie pair, or no token on delete and form
            // create, each change answers 500; the later read shows the name unchanged.
            Assert.Equal(500, (int)Send("secureitems/create", "{\"Name\":\"x\"}")["status"]);
            Assert.Equal(500, (int)Send("secureitems/update", new JObject { ["Id"] = id, ["Name"] = "x" }.ToString(), token: "forged", cookie: "__RequestVerificationToken=forged")["status"]);
            Assert.Equal(500, (int)Send("secureitems/delete", new JObject { ["Id"] = id }.ToString())["status"]);
            Assert.Equal(500, (int)Send("secureitems/createfilecontent", content: Form("a.txt", 1, "Name", "x"))["status"]);
            Assert.Equal("guarded", (string)Send("secureitems/read/" + id)["content"]["Name"]);
            using (var client = new HttpClient())
            {
                var response = client.GetAsync(address + "secureitems/token").Result;
                // The token action answers the token as a JSON string and sets the matching
                // cookie; only its name=value part before the first semicolon is sent back.
                string token = (string)JToken.Parse(response.Content.ReadAsStringAsync().Result);
                string cookie = response.Headers.GetValues("Set-Cookie").First(c => c.StartsWith("__RequestVerificationToken")).Split(';')[0];
                Assert.Equal("kept", (string)Send("secureitems/update", new JObject { ["Id"] = id, ["Name"] = "kept" }.ToString(), token: token, cookie: cookie)["content"]["Name"]);
                // The same token pair also lets a multipart create through.
                int stored = (int)Send("secureitems/createfilecontent", content: Form("a.txt", 1, "Name", "doc"), token: token, cookie: cookie)["content"]["Id"];
                Assert.EndsWith("_a.txt", (string)Send("secureitems/read/" + stored)["content"]["FileName"]);
            }
        }
    }
}
