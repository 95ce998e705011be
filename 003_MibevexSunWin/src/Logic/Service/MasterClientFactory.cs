/*
 * Builds Master API clients from named HttpClient configurations that differ in how their requests
 * are authorized.
 */
using Mibevex.Master.ApiClient;
using Mibevex.Sun.Shared.Interface;
using Mibevex.Sun.Shared.Model;
using Mibevex.SunWin.Logic.Interface;
using System;
using System.Net.Http;
using System.Net.Http.Headers;

namespace Mibevex.SunWin.Logic.Service;

public sealed class MasterClientFactory : IMasterClientFactory
{
	private readonly IHttpClientFactory httpClientFactory;

	private readonly IAuthenticationTokenService tokenService;

	public MasterClientFactory(IHttpClientFactory httpClientFactory, IAuthenticationTokenService tokenService)
	{
		this.httpClientFactory = httpClientFactory;
		this.tokenService = tokenService;
	}

	public IMasterClient CreateAuthenticated()
	{
		// Passes the token service to the client; the anonymous and per-token clients get null
		// instead.
		return new MasterClient(tokenService, httpClientFactory.CreateClient("Master"));
	}

	public IMasterClient CreateAnonymous()
	{
		return new MasterClient(null, httpClientFactory.CreateClient("AnonymousMaster"));
	}

	/// <summary>
	/// Builds a client for checking one given token: its type and access token become a fixed
	/// Authorization header on this client, so a type of Bearer yields "Bearer" followed by the
	/// token. A null token throws ArgumentNullException.
	/// </summary>
	public IMasterClient CreateForToken(SunAuthenticationToken token)
	{
		ArgumentNullException.ThrowIfNull(token, "token");
		HttpClient httpClient = httpClientFactory.CreateClient("TokenValidationMaster");
		httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(token.TokenType, token.AccessToken);
		return new MasterClient(null, httpClient);
	}
}
