// Stand-in for Google's Time Zone API, which the app names in its code and no run or test may
// call. It answers GET /maps/api/timezone/json?location=LAT,LNG&timestamp=SECONDS&key=... on
// 127.0.0.1 (port PORT, or a free one) with the API's JSON, computed here: tz-lookup finds the
// point's zone, and Node's Intl gives that zone's offsets and long name at the timestamp. It
// prints its base URL on its first line.
const http = require('http');
const tzlookup = require('tz-lookup');

// The zone's whole offset from UTC at the date, in seconds.
function offsetSeconds(timeZone, date) {
  const name = new Intl.DateTimeFormat('en-US', { timeZone, timeZoneName: 'longOffset' })
    .formatToParts(date).find(part => part.type === 'timeZoneName').value;
  const match = /GMT([+-])(\d\d):(\d\d)/.exec(name);
  return match ? (match[1] === '-' ? -1 : 1) * (match[2] * 3600 + match[3] * 60) : 0;
}

function timeZoneAnswer(query) {
  const location = /^(-?\d+(?:\.\d+)?),(-?\d+(?:\.\d+)?)$/.exec(query.get('location') || '');
  const timestamp = Number(query.get('timestamp'));
  if (!location || !query.get('timestamp') || !Number.isFinite(timestamp)) {
    return { status: 'INVALID_REQUEST' };
  }
  let timeZoneId;
  try {
    timeZoneId = tzlookup(Number(location[1]), Number(location[2]));
  } catch (error) {
    return { status: 'INVALID_REQUEST' };
  }
  const date = new Date(timestamp * 1000);
  const year = date.getUTCFullYear();
  // The standard offset is the smaller of midwinter's and midsummer's; daylight saving adds to it.
  const rawOffset = Math.min(offsetSeconds(timeZoneId, new Date(Date.UTC(year, 0, 1))),
    offsetSeconds(timeZoneId, new Date(Date.UTC(year, 6, 1))));
  const dstOffset = offsetSeconds(timeZoneId, date) - rawOffset;
  const timeZoneName = new Intl.DateTimeFormat('en-US', { timeZone: timeZoneId, timeZoneName: 'long' })
    .formatToParts(date).find(part => part.type === 'timeZoneName').value;
  return { dstOffset, rawOffset, status: 'OK', timeZoneId, timeZoneName };
}

const server = http.createServer((request, response) => {
  const url = new URL(request.url, 'http://127.0.0.1');
  if (request.method !== 'GET' || url.pathname !== '/maps/api/timezone/json') {
    response.writeHead(404).end();
    return;
  }
  response.writeHead(200, { 'Content-Type': 'application/json; charset=UTF-8' });
  response.end(JSON.stringify(timeZoneAnswer(url.searchParams)));
});

server.listen(Number(process.env.PORT) || 0, '127.0.0.1', () => {
  console.log(`http://127.0.0.1:${server.address().port}`);
});
