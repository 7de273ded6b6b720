/*
 * Checks ServiceContainer against the castle section of the tests' configuration, which serves
 * Greeter as "greeter" and registers nothing for IEncrypt. Instance returns a shared object, so
 * the second test discards it through CacheUtil.ClearCache and ClearInstance before finishing;
 * otherwise its added components would reach other tests.
 */
using MyLib.Configuration;
using Xunit;

namespace MyLib.Tests
{
    public class ServiceContainerTests
    {
        [Fact]
        public void ServesComponentsFromTheCastleSection()
        {
            ServiceContainer container = ServiceContainer.Instance();
            Assert.Equal("Hello Ann", container.GetService<IGreeter>().Greet("Ann"));
            Assert.IsType<Greeter>(container.GetService<IGreeter>("greeter"));
            Assert.IsType<Greeter>(container.Resolve<IGreeter>());
            Assert.IsType<Greeter>(container.Resolve("greeter"));
            Assert.Null(container.Resolve("nobody"));
            // Resolve returns null for an unregistered service, while GetService throws ELIBA012.
            // Given a fallback, GetService returns the fallback, and a null fallback throws
            // ELIBA013.
            Assert.Null(container.Resolve<IEncrypt>());
            Assert.StartsWith("ELIBA012:", Assert.Throws<AppException>(() => container.GetService<IEncrypt>()).Message);
            Assert.IsType<DefaultEncrypt>(container.GetService<IEncrypt>(new DefaultEncrypt()));
            Assert.StartsWith("ELIBA013:", Assert.Throws<AppException>(() => container.GetService<IEncrypt>((IEncrypt)null)).Message);
        }

        [Fact]
        public void AddsComponentsAtRunTimeUntilCleared()
        {
            ServiceContainer container = ServiceContainer.Instance();
            try
            {
                container.AddComponent("loud", typeof(IGreeter), typeof(LoudGreeter));
                // Adding under the existing name "greeter" does not replace it: Resolve still
                // gives Greeter. GetAll then finds two components, with the configured one first.
                container.AddComponent("greeter", typeof(IGreeter), typeof(LoudGreeter));
                Assert.IsType<LoudGreeter>(container.Resolve("loud"));
                Assert.IsType<LoudGreeter>(container.GetService<IGreeter>("loud"));
                Assert.IsType<Greeter>(container.Resolve("greeter"));
                IGreeter[] all = container.GetAll<IGreeter>();
                Assert.Equal(2, all.Length);
                Assert.IsType<Greeter>(all[0]);
                container.Release(all[1]);

                CacheUtil.AddCache("key", 42);
                Assert.Equal(42, CacheUtil.GetCache("key"));
            }
            finally
            {
                CacheUtil.ClearCache();
            }
            // ClearCache also discards the container, so the next Instance is a new one without
            // "loud".
            Assert.NotSame(container, ServiceContainer.Instance());
            Assert.Null(ServiceContainer.Instance().Resolve("loud"));
            Assert.Null(CacheUtil.GetCache("key"));
            ServiceContainer.ClearInstance();
            // After ClearInstance, a new container still serves the configured greeter.
            Assert.IsType<Greeter>(ServiceContainer.Instance().Resolve("greeter"));
        }
    }
}
