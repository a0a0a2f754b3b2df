<?xml version="1.0" encoding="utf-8"?>
<!--
  Turns the generated output.xml (a DocBook 5 article that carries a few private markers) into the
  plain DocBook 5 document the user gets. Everything is copied, with all DocBook elements in the
  default namespace, except:
  - <?twfield name="document-title"?> becomes the article title; the other fields (page number,
    page count, dates) have no meaning outside a printed page and are dropped;
  - <?lb?> becomes a newline character;
  - a class attribute becomes role, except on the HTML table elements, which allow class;
  - text and errortext directly in a section, and listitem or annotation content that is only
    text and inline markup, are wrapped in a para, because DocBook wants blocks there;
  - a header or footer annotation left with nothing to show is dropped.
  With license = 'trial' a notice follows the article info.
-->
<xsl:stylesheet version="1.0"
	xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
	xmlns:d="http://docbook.org/ns/docbook"
	exclude-result-prefixes="d">

	<xsl:output method="xml" encoding="utf-8" indent="no"/>

	<!-- Folder holding watermark.png; it is deleted after the build, so it is not referenced. -->
	<xsl:param name="imageFolder"/>
	<!-- "trial" or "full". -->
	<xsl:param name="license" select="'full'"/>

	<xsl:variable name="documentTitle" select="string(/d:article/d:title)"/>

	<xsl:template match="@*|node()">
		<xsl:copy>
			<xsl:apply-templates select="@*|node()"/>
		</xsl:copy>
	</xsl:template>

	<xsl:template match="d:*">
		<xsl:element name="{local-name()}" namespace="http://docbook.org/ns/docbook">
			<xsl:apply-templates select="@*|node()"/>
		</xsl:element>
	</xsl:template>

	<xsl:template match="/d:article">
		<article xmlns="http://docbook.org/ns/docbook">
			<xsl:apply-templates select="@*"/>
			<xsl:apply-templates select="d:title|d:titleabbrev|d:subtitle|d:info"/>
			<xsl:if test="$license = 'trial'">
				<para role="trial-notice">This document was produced with a trial license and is for evaluation only.</para>
			</xsl:if>
			<xsl:apply-templates select="node()[not(self::d:title or self::d:titleabbrev or self::d:subtitle or self::d:info)]"/>
		</article>
	</xsl:template>

	<!-- Fields. -->
	<xsl:template match="processing-instruction('twfield')">
		<xsl:if test="substring-before(substring-after(., 'name=&quot;'), '&quot;') = 'document-title'">
			<xsl:value-of select="$documentTitle"/>
		</xsl:if>
	</xsl:template>

	<xsl:template match="processing-instruction('lb')">
		<xsl:text>&#10;</xsl:text>
	</xsl:template>

	<!-- DocBook has class only on the HTML table elements. -->
	<xsl:template match="d:*[not(self::d:informaltable or self::d:table or self::d:caption or self::d:col or self::d:colgroup or self::d:thead or self::d:tfoot or self::d:tbody or self::d:tr or self::d:th or self::d:td)]/@class">
		<xsl:if test="not(../@role)">
			<xsl:attribute name="role">
				<xsl:value-of select="."/>
			</xsl:attribute>
		</xsl:if>
	</xsl:template>

	<!-- Inline content where DocBook wants blocks. -->
	<xsl:template match="d:section/text()[normalize-space()]">
		<para xmlns="http://docbook.org/ns/docbook">
			<xsl:value-of select="."/>
		</para>
	</xsl:template>

	<xsl:template match="d:section/d:errortext">
		<para xmlns="http://docbook.org/ns/docbook">
			<errortext>
				<xsl:apply-templates select="@*|node()"/>
			</errortext>
		</para>
	</xsl:template>

	<xsl:template match="d:listitem[text()[normalize-space()] or d:link or d:emphasis or d:errortext or d:subscript or d:superscript]">
		<listitem xmlns="http://docbook.org/ns/docbook">
			<xsl:apply-templates select="@*"/>
			<para>
				<xsl:apply-templates select="node()"/>
			</para>
		</listitem>
	</xsl:template>

	<xsl:template match="d:info/d:annotation[not(*)]">
		<xsl:if test="text()[normalize-space()] or processing-instruction('twfield')[substring-before(substring-after(., 'name=&quot;'), '&quot;') = 'document-title']">
			<annotation xmlns="http://docbook.org/ns/docbook">
				<xsl:apply-templates select="@*"/>
				<para>
					<xsl:apply-templates select="node()"/>
				</para>
			</annotation>
		</xsl:if>
	</xsl:template>

</xsl:stylesheet>
