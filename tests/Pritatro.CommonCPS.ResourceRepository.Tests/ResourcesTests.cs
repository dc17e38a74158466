/*
 * Uses reflection to read every public static string property of Resources and requires at least
 * one, none of them null or empty. It then checks one entry's exact text, format placeholder
 * included.
 */
using System.Linq;
using System.Reflection;
using Pritatro.CommonCPS.ResourceRepository;
using Xunit;

namespace Pritatro.CommonCPS.ResourceRepository.Tests
{
    public class ResourcesTests
    {
        [Fact]
        public void EveryGetter_FindsItsTextInTheEmbeddedResources()
        {
            var getters = typeof(Resources).GetProperties(BindingFlags.Public | BindingFlags.Static)
                .Where(p => p.PropertyType == typeof(string)).ToList();
            // GetValue takes null because the properties are static; the names of empty getters
            // are collected so that a failure lists them.
            var empty = getters.Where(p => string.IsNullOrEmpty((string)p.GetValue(null))).Select(p => p.Name).ToList();

            Assert.NotEmpty(getters);
            Assert.Empty(empty);
        }

        [Fact]
        public void Getter_ReturnsTheTextOfItsEntry()
        {
            Assert.Equal("Delete Access Level: <{0}>", Resources.Delete_Access_Level_ID);
        }
    }
}
