/*
 * Checks that Configuracion takes a company id and a numeric origin from two arguments, and throws
 * ArgumentException when the origin is missing or not a number.
 */
namespace Localizacion.Tests
{
    public class StartTests
    {
        [Fact]
        public void Arguments_give_company_and_origin_or_are_refused_before_any_form()
        {
            var config = new Configuracion(new[] { "E1", "2" });
            Assert.Equal("E1", config.EmpId);
            Assert.Equal(2, config.OrigenApp);

            Assert.Throws<ArgumentException>(() => new Configuracion(new[] { "E1" }));
            Assert.Throws<ArgumentException>(() => new Configuracion(new[] { "E1", "dos" }));
        }
    }
}
