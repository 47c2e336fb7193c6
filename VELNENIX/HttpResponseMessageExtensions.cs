/*
 * Reads a response body as text and deserialises it into T with Newtonsoft.Json, whatever the
 * status code is.
 */
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace VELNENIX
{
	public static class HttpResponseMessageExtensions
	{
		public static async Task<T> ReadSingleAsync<T>(this HttpResponseMessage response)
		{
			var json = await response.Content.ReadAsStringAsync();

			return JsonConvert.DeserializeObject<T>(json);
		}
	}
}
