// Stand-in for the weather service (the Open-Meteo geocoding, forecast and marine APIs), which can't be
// reached from here. It answers only the requests that src/wwwroot/js/weather.js makes, from the few
// beaches in beaches.json. Usage: node stubs/weather-service.js [port]  (default 5290; 0 takes a free one)
const http = require('node:http');
const beaches = require('./beaches.json');

function nearest(query) {
    const distance = beach => Math.hypot(beach.latitude - query.get('latitude'), beach.longitude - query.get('longitude'));
    return beaches.reduce((best, beach) => distance(beach) < distance(best) ? beach : best);
}

const answers = {
    // The places whose name the query names; no "results" when there are none.
    '/v1/search': query => {
        const name = (query.get('name') ?? '').toLowerCase();
        const results = beaches.filter(beach => name.includes(beach.name.toLowerCase()))
            .slice(0, Number(query.get('count') ?? 10))
            .map(({ name, country, latitude, longitude }) => ({ name, country, latitude, longitude }));
        return results.length ? { results } : {};
    },
    '/v1/forecast': query => {
        const beach = nearest(query);
        return {
            latitude: beach.latitude, longitude: beach.longitude,
            current: { temperature_2m: beach.airTemp, wind_speed_10m: beach.windSpeed, wind_direction_10m: beach.windDir },
        };
    },
    '/v1/marine': query => {
        const beach = nearest(query);
        return { latitude: beach.latitude, longitude: beach.longitude, current: { sea_surface_temperature: beach.waterTemp } };
    },
};

const server = http.createServer((request, response) => {
    const url = new URL(request.url, 'http://127.0.0.1');
    const answer = answers[url.pathname];
    response.writeHead(answer ? 200 : 404, { 'Content-Type': 'application/json', 'Access-Control-Allow-Origin': '*' });
    response.end(JSON.stringify(answer ? answer(url.searchParams) : { error: true, reason: 'Not found' }));
});
server.listen(Number(process.argv[2] ?? 5290), '127.0.0.1',
    () => console.log(`weather stand-in listening on http://127.0.0.1:${server.address().port}`));
