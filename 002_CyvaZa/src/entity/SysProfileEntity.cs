/*
 * Reads system feature flags and a locale, with hyphenated JSON keys mapped by JsonProperty. It
 * also reads an ad list whose entries carry a url, an image, an id and an index.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace CyvaZa.entity
{
	public class SysProfileEntity
	{

		[JsonProperty("wechat-pay")]
		public Boolean WechatPay { get; set; }

		[JsonProperty("wechat-login")]
		public Boolean WechatLogin { get; set; }

		public String locale { get; set; }

		[JsonProperty("use-dnspod")]
		public Boolean UseDnsPod { get; set; }

		public List<AdEntity> ad { get; set; }

	}
	public class AdEntity
	{
		public string url { get; set; }

		public string image { get; set; }

		public int id { get; set; }

		public int index { get; set; }

	}
}
