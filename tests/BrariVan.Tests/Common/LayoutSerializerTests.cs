/*
 * Round-trips objects through LayoutSerializer using MemorySection, a dictionary-backed
 * ILayoutSection. Settings carries one field of each kind the serializer should handle: renamed
 * and defaulted strings, numbers, an enum, TimeSpan, UtcTime, Rect, a nullable int, and a
 * polymorphic Shape written as a child section. The tests also read the raw metadata keys the
 * serializer writes, so they pin its storage format and not only the round trip.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using BrariVan.FX.UserPreferences.Contracts.Layout;
using BrariVan.FX.UserPreferences.LayoutManagement;
using BrariVan.Shell.Contracts;
using Xunit;

namespace BrariVan.Tests.Common
{
    /// <summary>
    /// The user-preferences layout field serializers: an object's layout fields written into a
    /// layout section and read back.
    /// </summary>
    public class LayoutSerializerTests
    {
        public enum Mode { First, Second }

        /// <summary>
        /// Shape and Circle each declare one layout field, so a Circle read back with both values
        /// set shows that inherited fields are written too.
        /// </summary>
        public class Shape
        {
            [LayoutField] public string Name { get; set; }
        }

        public class Circle : Shape
        {
            [LayoutField] public double Radius { get; set; }
        }

        public class Settings
        {
            /// <summary>
            /// Stored under "title" and not under the property name, and read as "untitled" when
            /// the key is missing.
            /// </summary>
            [LayoutField(Name = "title", DefaultValue = "untitled")] public string Title { get; set; }
            [LayoutField] public int Count { get; set; }
            [LayoutField] public double Ratio { get; set; }
            [LayoutField] public Mode Mode { get; set; }
            [LayoutField] public TimeSpan Interval { get; set; }
            [LayoutField] public UtcTime Saved { get; set; }
            [LayoutField] public Rect Bounds { get; set; }
            [LayoutField] public int? Limit { get; set; }
            /// <summary>
            /// The default is given as text and parsed into a Rect when the field is absent.
            /// </summary>
            [LayoutField(DefaultValue = "1,2,3,4")] public Rect Fallback { get; set; }
            /// <summary>
            /// LayoutInclude lets a Circle value be written under the alias "circle" and read back
            /// as a Circle.
            /// </summary>
            [LayoutField, LayoutInclude(typeof(Circle), Alias = "circle")] public Shape Shape { get; set; }
            /// <summary>
            /// Has no attribute, so it is never written and reads back as null.
            /// </summary>
            public string NotAField { get; set; }
        }

        [Fact]
        public void Serializer_WritesASectionAndReadsItBack()
        {
            var saved = UtcTime.AssumeUtc(new DateTime(2020, 5, 6, 7, 8, 9, DateTimeKind.Utc));
            var settings = new Settings
            {
                Title = "t", Count = 3, Ratio = 0.1, Mode = Mode.Second, Interval = TimeSpan.FromSeconds(90), Saved = saved,
                Bounds = new Rect(1, 2, 3, 4), Limit = 7, Shape = new Circle { Name = "c", Radius = 2.5 }, NotAField = "x"
            };
            var section = new MemorySection();
            var serializer = new LayoutSerializer();

            serializer.Serialize(section, settings);
            var read = serializer.Deserialize<Settings>(section);

            Assert.Equal("t", section.Metadata("title"));
            // TimeSpan is stored as its tick count: 90 seconds times 10,000,000 ticks per second
            // gives 900000000.
            Assert.Equal("900000000", section.Metadata("Interval"));
            // The alias stored in the Shape child section records which subtype was written.
            Assert.Equal("circle", section.Section("Shape").Metadata("__ alias"));
            // The fields are compared as one object array so a single failure shows all of them.
            // The boxed int? 7 compares equal to the read value.
            Assert.Equal(new object[] { "t", 3, 0.1, Mode.Second, TimeSpan.FromSeconds(90), saved, new Rect(1, 2, 3, 4), (int?)7, null },
                         new object[] { read.Title, read.Count, read.Ratio, read.Mode, read.Interval, read.Saved, read.Bounds, read.Limit, read.NotAField });
            var circle = Assert.IsType<Circle>(read.Shape);
            Assert.Equal("c", circle.Name);
            Assert.Equal(2.5, circle.Radius);
        }

        [Fact]
        public void MissingFields_ReadAsTheirDefaults_AndANullNullableStaysNull()
        {
            var section = new MemorySection();
            var serializer = new LayoutSerializer();
            // A null nullable is stored as a marker under its own key instead of being left out.
            serializer.Serialize(section, new Settings { Limit = null });

            var read = serializer.Deserialize<Settings>(section);
            // An empty section yields defaults: attribute defaults where given, null for Shape and
            // zero for Count.
            var empty = serializer.Deserialize<Settings>(new MemorySection());

            Assert.Null(read.Limit);
            Assert.Equal("the_null", section.Metadata("Limit_metavalue_"));
            Assert.Equal("untitled", empty.Title);
            Assert.Equal(new Rect(1, 2, 3, 4), empty.Fallback);
            Assert.Null(empty.Shape);
            Assert.Equal(0, empty.Count);
        }

        [Fact]
        public void AnEmptyRect_IsReadBackAsEmpty()
        {
            var section = new MemorySection();
            var serializer = new LayoutSerializer();
            serializer.Serialize(section, new Settings { Bounds = Rect.Empty });

            // Rect.Empty has infinite position and negative infinite size, unlike any rectangle
            // built from four finite numbers, so this checks that this form survives the round
            // trip.
            Assert.Equal(Rect.Empty, serializer.Deserialize<Settings>(section).Bounds);
        }

        [Fact]
        public void ASubtypeThatIsNotIncluded_IsReadAsTheDeclaredType()
        {
            var section = new MemorySection();
            var serializer = new LayoutSerializer();
            serializer.Serialize(section, new Holder { Shape = new Circle { Name = "c", Radius = 1 } });

            var read = serializer.Deserialize<Holder>(section);

            // Holder has no LayoutInclude, so no alias is written. Only Name from the declared
            // Shape type comes back, and the Circle's Radius is lost.
            Assert.Null(section.Section("Shape").Metadata("__ alias"));
            Assert.IsType<Shape>(read.Shape);
            Assert.Equal("c", read.Shape.Name);
        }

        public class Holder
        {
            [LayoutField] public Shape Shape { get; set; }
        }

        /// <summary>An in-memory layout section (the layout manager that keeps them is not in the build).</summary>
        private sealed class MemorySection : ILayoutSection
        {
            /// <summary>
            /// Metadata values by key; setting an existing key replaces its value.
            /// </summary>
            private readonly Dictionary<string, string> _metadata = new Dictionary<string, string>();
            /// <summary>
            /// Kept as a list so several child sections can share a name and keep their order.
            /// </summary>
            private readonly List<KeyValuePair<string, MemorySection>> _sections = new List<KeyValuePair<string, MemorySection>>();

            public ILayoutSection Section(string name) => Sections(name).FirstOrDefault();

            public IEnumerable<ILayoutSection> Sections(string name) => _sections.Where(s => s.Key == name).Select(s => s.Value);

            public ILayoutSection AddSection(string name)
            {
                var section = new MemorySection();
                _sections.Add(new KeyValuePair<string, MemorySection>(name, section));
                return section;
            }

            /// <summary>
            /// Removes by reference and reports whether any entry matched.
            /// </summary>
            public bool RemoveSection(ILayoutSection section) => _sections.RemoveAll(s => s.Value == section) > 0;

            public string Metadata(string propertyName) => _metadata.TryGetValue(propertyName, out var value) ? value : null;

            public void Metadata(string propertyName, string value) => _metadata[propertyName] = value;

            /// <summary>
            /// Typed get and set throw, so a test fails if the serializer calls them instead of
            /// using metadata and sections.
            /// </summary>
            public T Get<T>(string fieldName) where T : new() => throw new NotSupportedException();

            public string Get(string fieldName) => Metadata(fieldName);

            public void Set<T>(string fieldName, T value) => throw new NotSupportedException();
        }
    }
}
