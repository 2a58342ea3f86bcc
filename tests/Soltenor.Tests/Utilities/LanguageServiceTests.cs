/*
 * Looks up languages through the service by culture code, by number and by English name, and
 * expects all three lookups to give the same instance. It also checks that an unknown code
 * resolves to the unresolved id, and that Quechua codes resolve whatever their letter case.
 */
using Soltenor.Utilities.Languages;
using Xunit;
using Soltenor.Tests.Common;

namespace Soltenor.Tests.Utilities
{
    public class LanguageServiceTests
    {
        // The language service as MEF gives it from the Utilities assembly.
        private static readonly ILanguageService Languages = ProgramComposition.Instance.Get<ILanguageService>();

        [Fact]
        public void FindsLanguageByCodeLcidAndName()
        {
            var byCode = Languages.Get("de-de", false);
            Assert.Equal("German (Germany)", byCode.EnglishName);
            // Assert.Same requires the lookups to return one shared object, not equal copies.
            Assert.Same(byCode, Languages.Get(1031, false));
            Assert.Same(byCode, Languages.GetByEnglishName("German (Germany)", false));
            // This call leaves out the second argument, and the result is checked by id, not by
            // instance.
            Assert.Equal(Language.Unresolved.Id, Languages.Get("xx-yy").Id);
        }

        [Fact]
        public void ResolvesQuechuaCodes()
        {
            Assert.Equal("Quechua (Peru)", Languages.Get("QUZ-PE", false).EnglishName);
            Assert.Equal("Quechua (Bolivia)", Languages.Get("qu-BO", false).EnglishName);
            // A bare "QUZ" resolves to the neutral "Quechua", without a country.
            Assert.Equal("Quechua", Languages.Get("QUZ", false).EnglishName);
        }
    }
}
