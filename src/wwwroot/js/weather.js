// Weather by beach: a place search finds the beach, then the current wind, air and sea temperature at
// its coordinates are stored under localStorage "weather" for the Weather page to read back.
// The requests follow the Open-Meteo geocoding, forecast and marine APIs; their addresses are the
// "WeatherService" setting in appsettings.json.
async function getJson(url) {
    const response = await fetch(url);
    if (!response.ok) throw new Error(`${url} answered ${response.status}`);
    return response.json();
}

async function fetchWeatherByBeach(name) {
    try {
        const service = (await getJson('appsettings.json')).WeatherService;
        const place = (await getJson(`${service.GeocodingUrl}?${new URLSearchParams({ name, count: 1 })}`)).results?.[0];
        // An unknown beach leaves the stored weather as it was.
        if (!place) return;
        const at = new URLSearchParams({ latitude: place.latitude, longitude: place.longitude });
        const [forecast, marine] = await Promise.all([
            getJson(`${service.ForecastUrl}?${at}&current=temperature_2m,wind_speed_10m,wind_direction_10m`),
            getJson(`${service.MarineUrl}?${at}&current=sea_surface_temperature`),
        ]);
        localStorage.setItem('weather', JSON.stringify({
            beach: place.name,
            lat: place.latitude,
            lng: place.longitude,
            windSpeed: forecast.current.wind_speed_10m,
            airTemp: forecast.current.temperature_2m,
            waterTemp: marine.current.sea_surface_temperature,
            windDir: forecast.current.wind_direction_10m,
        }));
    } catch (error) {
        // A service that does not answer leaves the stored weather as it was.
        console.warn('Weather:', error.message);
    }
}
