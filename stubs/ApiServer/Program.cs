// Stand-in for the app's servers (API, API gateway, CDN, translations, analytics collect, the
// multiplayer server): a small working replacement on 127.0.0.1. State lives in memory, seeded from
// seed.json beside it.
//   dotnet run --project stubs/ApiServer -- --urls http://127.0.0.1:5077
using System;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace ApiServer
{
    public static class ApiServerHost
    {
        public const string DefaultUrl = "http://127.0.0.1:5077";

        public static void Main(string[] args)
        {
            var app = Build(args.Contains("--urls") ? args : args.Append("--urls").Append(DefaultUrl).ToArray());
            app.Run();
        }

        /// <summary>
        /// The server with every endpoint mapped; the caller starts it. Its state is app.Services' ServerState.
        /// </summary>
        public static WebApplication Build(string[] args, ServerState state = null)
        {
            var builder = WebApplication.CreateBuilder(args);
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            state ??= new ServerState(Path.Combine(AppContext.BaseDirectory, "seed.json"));
            builder.Services.AddSingleton(state);
            var app = builder.Build();
            app.Use(async (context, next) =>
            {
                state.Record(context.Request.Method, context.Request.Path + context.Request.QueryString);
                await next();
            });
            UserEndpoints.Map(app, state);
            RouteEndpoints.Map(app, state);
            ChallengeEndpoints.Map(app, state);
            CareerEndpoints.Map(app, state);
            AnalyticsEndpoints.Map(app, state);
            TranslationEndpoints.Map(app, state);
            CdnImageEndpoints.Map(app, state);
            UpdateEndpoints.Map(app, state);
            VirtualPartnerEndpoints.Map(app, state);
            RouteVideoEndpoints.Map(app, state);
            MultiplayerEndpoints.Map(app, state);
            ActivityEndpoints.Map(app, state);
            WorkoutEndpoints.Map(app, state);
            EventEndpoints.Map(app, state);
            return app;
        }
    }
}
