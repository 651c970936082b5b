/*
 * Extends BasicReleaseDetails with release metadata read from snake_case JSON keys: app identity,
 * target OS, distribution fields, links, flags, size and package hashes. Each property maps to one
 * key, and values are stored as they arrive, with no checks.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace SelneNix
{
    public class ReleaseDetails : BasicReleaseDetails
    {
        [JsonProperty("app_name")]
        public string AppName { get; set; }

        [JsonProperty("app_display_name")]
        public string AppDisplayName { get; set; }

        [JsonProperty("app_os")]
        public string AppOs { get; set; }

        [JsonProperty("bundle_identifier")]
        public string BundleIdentifier { get; set; }

        [JsonProperty("device_family")]
        public string DeviceFamily { get; set; }

        [JsonProperty("destination_type")]
        public string DestinationType { get; set; }

        [JsonProperty("distribution_group_id")]
        public string DistributionGroupId { get; set; }

        [JsonProperty("install_url")]
        public string InstallUrl { get; set; }

        [JsonProperty("fingerprint")]
        public string Fingerprint { get; set; }

        [JsonProperty("download_url")]
        public string DownloadUrl { get; set; }

        /// <summary>
        /// Both flags are bool, so when the key is missing they stay false.
        /// </summary>
        [JsonProperty("mandatory_update")]
        public bool MandatoryUpdate { get; set; }

        [JsonProperty("is_latest")]
        public bool IsLatest { get; set; }

        [JsonProperty("min_os")]
        public string MinOs { get; set; }

        [JsonProperty("release_notes_url")]
        public string ReleaseNotesUrl { get; set; }

        [JsonProperty("provisioning_profile_type")]
        public string ProvisioningProfileType { get; set; }

        [JsonProperty("provisioning_profile_name")]
        public string ProvisioningProfileName { get; set; }

        [JsonProperty("release_notes")]
        public string ReleaseNotes { get; set; }

        /// <summary>
        /// Stored as a long, so package sizes above the int range still fit.
        /// </summary>
        [JsonProperty("size")]
        public long Size { get; set; }

        [JsonProperty("status")]
        public string Status { get; set; }

        /// <summary>
        /// Stays null when the key is absent, so check for null before iterating.
        /// </summary>
        [JsonProperty("package_hashes")]
        public List<string> PackageHashes { get; set; }
    }
}
