// Shared by the Pipe-Vision shaders (Unity only). A vertex's flags hold the colour's r, g and b in their
// top three bytes, and in their low bits 'is a line' (bit 0), the side (bit 1) and 'use B' (bit 2).
#include "Packages/com.unity.render-pipelines.universal/ShaderLibrary/Core.hlsl"

struct Varyings {
	float4 positionCS : SV_POSITION;
	float4 color : COLOR;
};

// A line vertex goes to A or B, pushed sideways on screen by half the width; else it is a plain vertex at A.
Varyings lineVertex(float3 a, float3 b, float widthInPx, uint flags) {
	Varyings o;
	o.color = float4((flags >> 24) & 255, (flags >> 16) & 255, (flags >> 8) & 255, 255) / 255.0;
	float4 clipA = TransformWorldToHClip(a);
	o.positionCS = clipA;
	if((flags & 1) == 0)
		return o;
	float4 clipB = TransformWorldToHClip(b);
	float2 direction = normalize((clipB.xy / clipB.w - clipA.xy / clipA.w) * _ScreenParams.xy);
	if(flags & 4)
		o.positionCS = clipB;
	// clip space spans 2 across the screen, so half the width is widthInPx / screen size
	float side = (flags & 2) ? 1 : -1;
	o.positionCS.xy += float2(-direction.y, direction.x) * side * widthInPx / _ScreenParams.xy * o.positionCS.w;
	return o;
}

float4 frag(Varyings i) : SV_Target {
	return i.color;
}
